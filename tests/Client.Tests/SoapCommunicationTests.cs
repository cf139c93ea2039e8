/*
 * Exercises the client communication layer over SOAP against the shared test servers. It covers
 * server info and supported operations, container browsing, reading and writing values, history
 * windows, alarm filtering, acknowledgement and updates, disconnecting, and connecting with
 * explicit security and binding settings. Each test gets its own Composition and SOAP connection
 * from the constructor, while the plain and secured servers come from the EwsServer collection
 * fixture. Calls return 0 on success and negative codes when refused, and the tests tie specific
 * codes to specific cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using Client.Infrastructure.Services;
using CommonTypes.DataExchange;
using Xunit;

namespace Client.Tests
{
    [Collection("EwsServer")]
    public class SoapCommunicationTests
    {
        private readonly ServerFixture _Fixture;
        /// <summary>
        /// The field initializer runs before the constructor, which then takes the communication
        /// object from this same composition and connects through it.
        /// </summary>
        private readonly Composition _Composition = new Composition();
        private readonly IClientCommunication _Communication;
        private readonly string _ConnectRef;

        public SoapCommunicationTests(ServerFixture fixture)
        {
            _Fixture = fixture;
            _Communication = _Composition.Communication;
            _ConnectRef = _Composition.Connect(fixture.Server.SoapAddress, ProtocolType.SOAP);
        }

        [Fact]
        public void ConnectGivesTheServerInfoWithItsOperations()
        {
            EwsServerInfo info;

            // Both the connection info and the web service information report the SOAP endpoint
            // the test connected to. IsSupportedOperation answers by operation name for this
            // connection: GetUpdatedAlarmEvents is supported here and GetEnumerations is not.
            Assert.Equal(0, _Communication.GetConnectionServerInfo(_ConnectRef, out info));
            Assert.Equal(_Fixture.Server.SoapAddress, info.EndpointAddress);
            Assert.True(_Communication.IsSupportedOperation(_ConnectRef, "GetUpdatedAlarmEvents"));
            Assert.False(_Communication.IsSupportedOperation(_ConnectRef, "GetEnumerations"));

            Assert.Equal(0, _Communication.GetWebServiceInformation(_ConnectRef, out info));
            Assert.Equal(_Fixture.Server.SoapAddress, info.EndpointAddress);
            // none for a connection the SOAP communication doesn't hold
            Assert.Equal(-1, _Composition.Container.GetExportedValue<IClientSoapCommunication>().GetWebServiceInformation("unknown", out info));
        }

        [Fact]
        public void RootContainerAndSubContainer()
        {
            List<ContainerItemType> containers;
            List<ErrorResultType> errors;

            // The empty id returns the root container, whose id is Root, with B1 and B2 beneath
            // it. The B2 request then shows that nested containers and value items come back in
            // separate lists.
            Assert.Equal(0, _Communication.GetContainerItems(_ConnectRef, new List<string> { "" }, out containers, out errors));
            Assert.Equal("Root", containers.Single().Id);
            Assert.Equal(new[] { "B1", "B2" }, containers[0].Items.ContainerItems.Select(c => c.Id));

            Assert.Equal(0, _Communication.GetContainerItems(_ConnectRef, new List<string> { "B2" }, out containers, out errors));
            Assert.Equal("B2.Pumps", containers.Single().Items.ContainerItems.Single().Id);
            Assert.Equal("kW", containers[0].Items.ValueItems.Single().Unit);
            Assert.Empty(errors);
        }

        [Fact]
        public void ValuesOfTwoItemsAndAnErrorForAnUnknownId()
        {
            List<ValueTypeStateful> values;
            List<ErrorResultType> errors;

            // Values for the known ids come back in the order requested. The unknown id is left
            // out of values and reported in errors, while the call still returns 0.
            Assert.Equal(0, _Communication.GetValues(_ConnectRef, new List<string> { "B1.Temp", "B2.Power", "B9.None" }, out values, out errors));

            Assert.Equal(new[] { "21.5", "12.7" }, values.Select(v => v.Value));
            Assert.Equal(3, values[1].State);
            Assert.Equal("B9.None", errors.Single().Id);
        }

        [Fact]
        public void SetAWriteableValueAndReadItBackButNotAReadOnlyOne()
        {
            List<ResultType> results;
            List<ValueTypeStateful> values;
            List<ErrorResultType> errors;

            // SetValue returns 0 for the whole batch even though one item is refused. Success is
            // reported per item in results, in request order.
            Assert.Equal(0, _Communication.SetValue(_ConnectRef, new List<ValueTypeStateless>
            {
                new ValueTypeStateless { Id = "B2.Pump1", Value = "0" },
                new ValueTypeStateless { Id = "B2.Power", Value = "99" }
            }, out results));
            _Communication.GetValues(_ConnectRef, new List<string> { "B2.Pump1", "B2.Power" }, out values, out errors);

            Assert.True(results[0].Success);
            Assert.False(results[1].Success);
            // Reading back confirms the write: B2.Pump1 now holds 0, while the refused B2.Power
            // keeps 12.7.
            Assert.Equal(new[] { "0", "12.7" }, values.Select(v => v.Value));
        }

        [Fact]
        public void HistoryInATimeRange()
        {
            HistoryResponseStatusType status;
            HistoryRecordsType history;
            HistoryFilter range = new HistoryFilter { TimeFrom = new DateTime(2026, 12, 1, 9, 0, 0, DateTimeKind.Utc), TimeTo = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc) };

            // The 09:00 to 10:00 UTC window yields 21.0 and 21.4. The history record also names
            // the value item the log belongs to, B1.Temp.
            Assert.Equal(0, _Communication.GetHistory(_ConnectRef, new HistoryParameter { Id = "B1.Temp.Log" }, range, out status, out history));
            Assert.Equal(new[] { "21.0", "21.4" }, history.List.Select(r => r.Value));
            Assert.Equal("B1.Temp", history.ValueItemId);

            // a range with one end only is refused
            Assert.Equal(-3, _Communication.GetHistory(_ConnectRef, new HistoryParameter { Id = "B1.Temp.Log" }, new HistoryFilter { TimeTo = range.TimeTo }, out status, out history));
        }

        [Fact]
        public void AlarmEventsFilteredByPriorityAndByType()
        {
            AlarmResponseStatusType status;
            List<AlarmEventsType> alarms;

            // Priority 0 to 200 with an empty type list gives AE1 and AE3, so an empty list does
            // not narrow by type. The Equipment filter over the full 0 to 1000 range gives AE3 and
            // AE4.
            Assert.Equal(0, _Communication.GetAlarmEvents(_ConnectRef, new AlarmEventsParameter(), new AlarmEventsFilter { PriorityFrom = 0, PriorityTo = 200, Types = new List<string>() }, out status, out alarms));
            Assert.Equal(new[] { "AE1", "AE3" }, alarms.Select(a => a.ID));

            Assert.Equal(0, _Communication.GetAlarmEvents(_ConnectRef, new AlarmEventsParameter(), new AlarmEventsFilter { PriorityFrom = 0, PriorityTo = 1000, Types = new List<string> { "Equipment" } }, out status, out alarms));
            Assert.Equal(new[] { "AE3", "AE4" }, alarms.Select(a => a.ID));
        }

        [Fact]
        public void AcknowledgedAlarmIsInTheUpdatedAlarmEvents()
        {
            AlarmResponseStatusType status;
            List<AlarmEventsType> alarms;
            List<ResultType> results;
            AlarmEventsFilter all = new AlarmEventsFilter { PriorityFrom = 0, PriorityTo = 1000, Types = new List<string>() };
            // This first query is made only to obtain LastUpdate, the baseline for the update
            // query below.
            _Communication.GetAlarmEvents(_ConnectRef, new AlarmEventsParameter(), all, out status, out alarms);

            Assert.Equal(0, _Communication.AcknowledgeAlarmEvent(_ConnectRef, new List<string> { "AE2", "AE4" }, out results));
            // Only AE2 was acknowledged, so it is the single alarm updated since the baseline, and
            // its state is now 0.
            Assert.Equal(0, _Communication.GetUpdatedAlarmEvents(_ConnectRef, new UpdatedAlarmEventsParameter { LastUpdate = status.LastUpdate }, all, out status, out alarms));

            Assert.True(results[0].Success);
            Assert.False(results[1].Success); // not acknowledgeable
            AlarmEventsType acknowledged = alarms.Single();
            Assert.Equal("AE2", acknowledged.ID);
            Assert.Equal(0, acknowledged.State);
        }

        [Fact]
        public void AlarmEventTypes()
        {
            List<string> types;

            Assert.Equal(0, _Communication.GetAlarmEventTypes(_ConnectRef, out types));
            Assert.Equal(new[] { "Temperature", "Equipment" }, types);
        }

        [Fact]
        public void DisconnectDropsTheConnection()
        {
            List<string> refs;

            // Disconnect returns 0 and removes the reference from the communication layer's list.
            Assert.Equal(0, _Communication.Disconnect(_ConnectRef));
            _Communication.GetAllConnectionReferences(out refs);

            Assert.DoesNotContain(_ConnectRef, refs);
            // the reference is unknown now
            Assert.Equal(-7, _Communication.Disconnect(_ConnectRef));
        }

        [Fact]
        public void RefusedCredentialsAndMessageVersionGiveTheirStates()
        {
            string connectRef;
            // The secured server is reached with a SOAP 1.2 binding and explicit credentials, both
            // built by the composition's static helpers.
            EwsBindingConfig soap12 = Composition.Binding(ProtocolType.SOAP, MessageVersion.Soap12);
            string secured = _Fixture.SecuredServer.SoapAddress;

            // -8 is expected both for a wrong password and for no credentials at all; only the
            // matching credentials connect, returning 0.
            Assert.Equal(-8, _Communication.ConnectEx(secured, Composition.Security("admin", "wrong"), soap12, out connectRef));
            Assert.Equal(-8, _Communication.ConnectEx(secured, Composition.Security(null, null), soap12, out connectRef));
            Assert.Equal(0, _Communication.ConnectEx(secured, Composition.Security("admin", "secret"), soap12, out connectRef));
            // Connecting to the plain server with a SOAP 1.1 binding and no credentials gives -9,
            // the code the test expects for a refused message version.
            Assert.Equal(-9, _Communication.ConnectEx(_Fixture.Server.SoapAddress, Composition.Security(null, null), Composition.Binding(ProtocolType.SOAP, MessageVersion.Soap11), out connectRef));
        }
    }
}
