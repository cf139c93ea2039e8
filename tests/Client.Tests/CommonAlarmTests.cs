using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Client.UI.CommonAlarmModule.Model;
using Client.UI.CommonAlarmModule.ViewModels;
using CommonTypes.DataExchange;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// Joining the EwsServer collection shares the one ServerFixture and keeps these tests from
    /// running in parallel with the other class in that collection.
    /// </summary>
    [Collection("EwsServer")]
    public class CommonAlarmTests
    {
        private readonly ServerFixture _Fixture;

        public CommonAlarmTests(ServerFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void AlarmTypeExistsPerServer()
        {
            CommonAlarmManager manager = new CommonAlarmManager();
            // Types are looked up per server reference: Temperature is known only for A, so B's
            // type asked on A, or an unknown server C, gives false.
            manager.ServerList.Add(new ServerDataTypes { ServerRef = "A", Types = new List<string> { "Temperature" } });
            manager.ServerList.Add(new ServerDataTypes { ServerRef = "B", Types = new List<string> { "Equipment" } });

            Assert.True(manager.AlarmTypeExists("A", "Temperature"));
            Assert.False(manager.AlarmTypeExists("A", "Equipment"));
            Assert.False(manager.AlarmTypeExists("C", "Temperature"));
        }

        [Fact]
        public void AcknowledgeCommandAcknowledgesTheSelectedAlarm()
        {
            Composition composition = new Composition(typeof(CommonAlarmViewModel));
            string connectRef = composition.Connect(_Fixture.Server.SoapAddress, ProtocolType.SOAP);
            CommonAlarmViewModel viewModel = composition.Container.GetExportedValue<CommonAlarmViewModel>();
            AlarmEventPointExtended alarm = new AlarmEventPointExtended { EventID = "AE1", ServerReference = connectRef };
            viewModel.AlarmManager.AlarmDataIndex.Add("AE1", alarm);
            viewModel.AlarmManager.AlarmDataList.Add(alarm);
            viewModel.AlarmManager.SelectedAlarmData = alarm;

            // The result is not read at once: the loop below waits up to 50 × 100 ms for a log
            // entry naming AE1, then reads the alarms back from the server.
            viewModel.AcknowledgeCommand.Execute(connectRef);

            AlarmResponseStatusType status;
            List<AlarmEventsType> alarms = null;
            for (int i = 0; i < 50 && !composition.Logger.Logged().Any(e => e.Contains("AE1")); i++) Thread.Sleep(100);
            composition.Communication.GetAlarmEvents(connectRef, new AlarmEventsParameter(), null, out status, out alarms);
            viewModel.ClosingCommand.Execute(null);
            // The alarm read back must have state 2, and the log must hold the exact text,
            // including its trailing space.
            Assert.Equal(2, alarms.Single(a => a.ID == "AE1").State);
            Assert.Contains("CommonAlarmViewModel - Acknowledge alarm event AE1: acknowledged ", composition.Logger.Logged());
        }

        [Fact]
        public void FilterWithAPriorityThatIsNoNumberTakesItsDefault()
        {
            CommonAlarmViewModel viewModel = new Composition(typeof(CommonAlarmViewModel)).Container.GetExportedValue<CommonAlarmViewModel>();
            // A priority that is no number; filtering is expected to replace it with "0".
            viewModel.FilterOptions.PriorityFrom = "low";

            viewModel.FilterCommand.Execute(null);

            Thread.Sleep(200); // the registration worker that the view model starts ends first
            viewModel.ClosingCommand.Execute(null);
            Assert.Equal("0", viewModel.FilterOptions.PriorityFrom);
        }

        [Fact]
        public void ConnectEventsWhileAServerRegistersAreQueued()
        {
            Composition composition = new Composition(typeof(CommonAlarmViewModel));
            IServerManager manager = composition.Container.GetExportedValue<IServerManager>();
            CommonAlarmViewModel viewModel = composition.Container.GetExportedValue<CommonAlarmViewModel>();
            int registering = 0;
            // Counts each change of IsUpdating to true, one per server registration; Interlocked
            // because the handler may run on another thread than the test.
            viewModel.PropertyChanged += (sender, e) => { if (e.PropertyName == "IsUpdating" && viewModel.IsUpdating) Interlocked.Increment(ref registering); };
            List<Connection> connections = new List<Connection>();
            // Two connections to the same server under different profile names, each with the
            // server info read over its own connectRef.
            foreach (string name in new[] { "Plant", "Office" })
            {
                EwsServerInfo info;
                string connectRef = composition.Connect(_Fixture.Server.SoapAddress, ProtocolType.SOAP);
                composition.Communication.GetConnectionServerInfo(connectRef, out info);
                connections.Add(new Connection(connectRef) { ServerInfo = info, ProfileName = name });
            }

            // Both connections are set back to back, so the second arrives while the first may
            // still be registering; both must still register.
            connections.ForEach(manager.SetConnection);

            for (int i = 0; i < 50 && registering < 2; i++) Thread.Sleep(100);
            // The extra 200 ms lets a surplus registration show up, so the count must be exactly 2
            // and not merely reach it.
            Thread.Sleep(200);
            viewModel.ClosingCommand.Execute(null);
            Assert.Equal(2, registering);
        }
    }
}
