using System.Collections.Generic;
using System.Linq;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Client.UI.NavigationBarModule.ViewModels;
using Client.UI.ServerManagerModule.ViewModels;
using CommonTypes.DataExchange;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Client.Tests
{
    [Collection("EwsServer")]
    public class NavigationTests
    {
        private readonly ServerFixture _Fixture;
        /// <summary>
        /// As a field initializer, this is built before the constructor resolves the navigation bar
        /// from it.
        /// </summary>
        private readonly Composition _Composition = new Composition(typeof(NavigationBarViewModel), typeof(ServerInstanceViewModel));
        private readonly NavigationBarViewModel _NavigationBar;

        public NavigationTests(ServerFixture fixture)
        {
            _Fixture = fixture;
            _NavigationBar = _Composition.Container.GetExportedValue<NavigationBarViewModel>();
        }

        [Fact]
        public void ConnectEventsAddOneEntryPerServerAndCloseInstanceDisconnects()
        {
            ConnectEvent connect = _Composition.Events.GetEvent<ConnectEvent>();
            List<string> disconnected = new List<string>();
            _Composition.Events.GetEvent<DisconnectEvent>().Subscribe(disconnected.Add);

            // Only the first and last events add an entry: the second repeats reference r1 and the
            // third repeats the name Plant, so r1 and r3 remain.
            connect.Publish(new ServerInstanceBase { ConnReference = "r1", ServerName = "Plant" });
            connect.Publish(new ServerInstanceBase { ConnReference = "r1", ServerName = "Other" });
            connect.Publish(new ServerInstanceBase { ConnReference = "r2", ServerName = "Plant" });
            connect.Publish(new ServerInstanceBase { ConnReference = "r3", ServerName = "Office" });
            var entries = _NavigationBar.ServerNavigationBarManager.NavigationBarList;
            Assert.Equal(new[] { "r1", "r3" }, entries.Select(e => e.ConnReference));

            // Closing r1 must publish one DisconnectEvent with r1 and remove that entry, leaving
            // r3.
            entries[0].CloseInstanceCommand.Execute("r1");

            Assert.Equal(new[] { "r1" }, disconnected);
            Assert.Equal(new[] { "r3" }, entries.Select(e => e.ConnReference));
        }

        [Fact]
        public void SelectedServerIsBrowsedAndItsValueItemsGoToTheDashboard()
        {
            string connectRef = _Composition.Connect(_Fixture.Server.SoapAddress, ProtocolType.SOAP);
            // The test expects this connection to give exactly one navigation bar entry, which is
            // opened below.
            _Composition.Container.GetExportedValue<IServerManager>().SetConnection(new Connection(connectRef) { ProfileName = "Plant" });
            // the content region, holding the server instance view's model under the view's name
            ServerInstanceViewModel serverInstance = _Composition.Container.GetExportedValue<ServerInstanceViewModel>();
            // The region is added to the IRegionManager the container shares, so the navigation
            // bar can reach it by name.
            IRegion content = new SingleActiveRegion { Name = "ContentRegion" };
            _Composition.Container.GetExportedValue<IRegionManager>().Regions.Add(content);
            content.Add(serverInstance, "ServerInstanceView");
            List<DashboardEvent> added = new List<DashboardEvent>();
            _Composition.Events.GetEvent<AddToDashboardEvent>().Subscribe(added.Add);

            _NavigationBar.OpenServerInstanceView(_NavigationBar.ServerNavigationBarManager.NavigationBarList.Single());

            Assert.Equal("Plant", serverInstance.ServerName);
            // Opening the server lists its top-level containers B1 and B2, which come from the
            // fixture's data file, and no value items yet.
            Assert.Equal(new[] { "B1", "B2" }, serverInstance.Containers.Select(c => c.Id));
            Assert.Empty(serverInstance.ValueItems);

            // Opening a container replaces the container list with B1's value items.
            serverInstance.OpenContainerCommand.Execute("B1");
            Assert.Equal(new[] { "B1.Temp", "B1.Setpoint" }, serverInstance.ValueItems.Select(v => v.Id));
            Assert.Empty(serverInstance.Containers);

            // Adding the second value item publishes one event carrying that item, the server name
            // and the connect reference as ServerID.
            serverInstance.AddToDashboardCommand.Execute(serverInstance.ValueItems[1]);
            Assert.Equal("B1.Setpoint", added.Single().Item.Id);
            Assert.Equal("Plant", added[0].ServerName);
            Assert.Equal(connectRef, added[0].ServerID);
        }
    }
}
