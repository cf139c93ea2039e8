/*
 * Exercises the client communication layer over REST against the shared test server: browsing
 * containers and items, reading values, reading a history window, and querying, acknowledging and
 * re-querying alarm events. xUnit builds a fresh instance for each test, so the constructor opens
 * a new REST connection every time and the disconnect test cannot take the reference away from the
 * other tests. The server comes from the EwsServer collection fixture and is shared by every test
 * in that collection, which xUnit runs one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Infrastructure.Services;
using CommonTypes.DataExchange;
using Xunit;

namespace Client.Tests
{
    /// <summary>The REST paths that run here: SetValue and Basic authentication don't under Mono.</summary>
    [Collection("EwsServer")]
    public class RestCommunicationTests
    {
        private readonly IClientCommunication _Communication;
        private readonly string _ConnectRef;

        public RestCommunicationTests(ServerFixture fixture)
        {
            Composition composition = new Composition();
            _Communication = composition.Communication;
            // The returned reference is the key passed to every call in the tests below.
            _ConnectRef = composition.Connect(fixture.Server.RestAddress, ProtocolType.REST);
        }

        [Fact]
        public void RootContainerValuesAndHistory()
        {
            List<ContainerItemType> containers;
            List<ErrorResultType> errors;
            List<ValueTypeStateful> values;
            HistoryResponseStatusType status;
            HistoryRecordsType history;

            Assert.True(_Communication.IsSupportedOperation(_ConnectRef, "GetHistory"));
            // Zero means the whole call succeeded. The single requested id yields exactly one
            // container, which Single() enforces, and it lists B1 and B2 beneath it.
            Assert.Equal(0, _Communication.GetContainerItems(_ConnectRef, new List<string> { "" }, out containers, out errors));
            Assert.Equal(new[] { "B1", "B2" }, containers.Single().Items.ContainerItems.Select(c => c.Id));
            // A mixed request still returns 0: the known id's value comes back in values, and the
            // unknown B9.None is reported in errors instead of failing the call.
            Assert.Equal(0, _Communication.GetValues(_ConnectRef, new List<string> { "B1.Setpoint", "B9.None" }, out values, out errors));
            Assert.Equal("22", values.Single().Value);
            Assert.Equal("B9.None", errors.Single().Id);
            // The window runs from 10:00 UTC to midnight on the next day, and the expected records
            // are 21.4 then 21.5, in that order.
            Assert.Equal(0, _Communication.GetHistory(_ConnectRef, new HistoryParameter { Id = "B1.Temp.Log" },
                new HistoryFilter { TimeFrom = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), TimeTo = new DateTime(2026, 12, 2, 0, 0, 0, DateTimeKind.Utc) }, out status, out history));
            Assert.Equal(new[] { "21.4", "21.5" }, history.List.Select(r => r.Value));
        }

        [Fact]
        public void ContainerAndItemsBelowTheRoot()
        {
            List<ContainerItemType> containers;
            List<ErrorResultType> errors;
            ArrayOfItemType items;

            Assert.Equal(0, _Communication.GetContainerItems(_ConnectRef, new List<string> { "B1" }, out containers, out errors));
            Assert.Equal(new[] { "B1.Temp", "B1.Setpoint" }, containers.Single().Items.ValueItems.Select(v => v.Id));
            // GetItems sorts the requested ids by kind into one value item, one history item and
            // one alarm item. The unknown id goes to errors and the call still returns 0.
            Assert.Equal(0, _Communication.GetItems(_ConnectRef, new List<string> { "B1.Temp", "B1.Temp.Log", "B1.Temp.High", "B9.None" }, out items, out errors));
            Assert.Equal("21.5", items.ValueItems.Single().Value);
            Assert.Equal("B1.Temp.Log", items.HistoryItems.Single().Id);
            Assert.Equal("B1.Temp.High", items.AlarmItems.Single().Id);
            Assert.Equal("B9.None", errors.Single().Id);
        }

        [Fact]
        public void AlarmEventsAcknowledgeAndTypes()
        {
            AlarmResponseStatusType status;
            List<AlarmEventsType> alarms;
            List<ResultType> results;
            List<string> types;
            AlarmEventsFilter equipment = new AlarmEventsFilter { PriorityFrom = 0, PriorityTo = 1000, Types = new List<string> { "Equipment" } };

            Assert.Equal(0, _Communication.GetAlarmEvents(_ConnectRef, new AlarmEventsParameter(), equipment, out status, out alarms));
            Assert.Equal(new[] { "AE3", "AE4" }, alarms.Select(a => a.ID));
            Assert.Equal(0, _Communication.AcknowledgeAlarmEvent(_ConnectRef, new List<string> { "AE3" }, out results));
            Assert.True(results.Single().Success);
            // The LastUpdate from the first query is the baseline for the update query, and the
            // out parameter then overwrites status with the new one. After the acknowledgement,
            // AE3 is in the updated list with state 2.
            Assert.Equal(0, _Communication.GetUpdatedAlarmEvents(_ConnectRef, new UpdatedAlarmEventsParameter { LastUpdate = status.LastUpdate }, equipment, out status, out alarms));
            Assert.Equal(2, alarms.Single(a => a.ID == "AE3").State);
            Assert.Equal(0, _Communication.GetAlarmEventTypes(_ConnectRef, out types));
            Assert.Equal(new[] { "Temperature", "Equipment" }, types);
        }

        [Fact]
        public void FollowUpPagesAskForTheirReferenceAndAnErrorAnswerIsAFailure()
        {
            HistoryResponseStatusType historyStatus;
            HistoryRecordsType history;
            AlarmResponseStatusType status;
            List<AlarmEventsType> alarms;

            // The server answers an unknown item or paging reference with errors only
            Assert.Equal(-1, _Communication.GetHistory(_ConnectRef, new HistoryParameter { Id = "B9.None" }, new HistoryFilter(), out historyStatus, out history));
            // Follow-up page requests pass only a MoreDataRef and a null filter. The unknown page2
            // reference yields -1 for both alarm queries, unlike the unknown id in GetValues,
            // which still returned 0.
            Assert.Equal(-1, _Communication.GetAlarmEvents(_ConnectRef, new AlarmEventsParameter { MoreDataRef = "page2" }, null, out status, out alarms));
            Assert.Equal(-1, _Communication.GetUpdatedAlarmEvents(_ConnectRef, new UpdatedAlarmEventsParameter { LastUpdate = "", MoreDataRef = "page2" }, null, out status, out alarms));
        }

        [Fact]
        public void DisconnectDropsTheConnection()
        {
            List<string> refs;

            // After a successful disconnect, the reference no longer appears among all the
            // connection references the communication layer holds.
            Assert.Equal(0, _Communication.Disconnect(_ConnectRef));
            _Communication.GetAllConnectionReferences(out refs);

            Assert.DoesNotContain(_ConnectRef, refs);
        }
    }
}
