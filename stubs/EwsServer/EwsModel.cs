// Stand-in EWS server: the in-memory model that both endpoints serve, read from a data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CommonTypes.DataExchange;

namespace EwsServer
{
    [XmlRoot("EwsServerData")]
    public class ServerData
    {
        public ContainerData Root;

        [XmlElement("AlarmEvent")]
        public List<AlarmEventData> AlarmEvents = new List<AlarmEventData>();
    }

    public class ContainerData : ContainerItemSimpleType
    {
        [XmlElement("Container")]
        public List<ContainerData> Containers = new List<ContainerData>();

        [XmlElement("ValueItem")]
        public List<ValueItemType> ValueItems = new List<ValueItemType>();

        [XmlElement("HistoryItem")]
        public List<HistoryData> HistoryItems = new List<HistoryData>();

        [XmlElement("AlarmItem")]
        public List<AlarmItemType> AlarmItems = new List<AlarmItemType>();
    }

    public class HistoryData : HistoryItemType
    {
        [XmlElement("Record")]
        public List<HistoryRecordType> Records = new List<HistoryRecordType>();
    }

    public class AlarmEventData : AlarmEventsType
    {
        /// <summary>Number of the change that last touched the event (0: none since the start).</summary>
        [XmlIgnore]
        public long Change;
    }

    /// <summary>Containers, value, history and alarm items, and alarm events; every answer is computed from them.</summary>
    public class EwsModel
    {
        public static readonly List<string> Operations = new List<string>
        {
            "GetWebServiceInformation", "GetContainerItems", "GetItems", "GetValues", "SetValues", "GetHistory",
            "GetAlarmEvents", "GetUpdatedAlarmEvents", "AcknowledgeAlarmEvents", "GetAlarmEventTypes"
        };

        private readonly ServerData _Data;
        private long _LastChange;

        public EwsModel(string dataFile)
        {
            using (StreamReader reader = File.OpenText(dataFile))
            {
                _Data = (ServerData)new XmlSerializer(typeof(ServerData)).Deserialize(reader);
            }
        }

        /// <summary>Number of the last alarm change, handed out as LastUpdate.</summary>
        public string LastUpdate
        {
            get { lock (this) return _LastChange.ToString(); }
        }

        /// <summary>The container with its items; the root for an empty id; null when there is none.</summary>
        public ContainerItemType GetContainer(string id)
        {
            ContainerData container = string.IsNullOrEmpty(id) ? _Data.Root : Containers(_Data.Root).FirstOrDefault(c => c.Id == id);
            if (container == null) return null;
            return new ContainerItemType
            {
                Id = container.Id,
                Name = container.Name,
                Description = container.Description,
                Type = container.Type,
                Items = new ContainerItemTypeItems
                {
                    ContainerItems = container.Containers.Select(c => new ContainerItemSimpleType { Id = c.Id, Name = c.Name, Description = c.Description, Type = c.Type }).ToList(),
                    ValueItems = container.ValueItems.Select(v => new ValueItemTypeBase { Id = v.Id, Name = v.Name, Description = v.Description, Type = v.Type, Unit = v.Unit, Writeable = v.Writeable }).ToList(),
                    HistoryItems = container.HistoryItems.Select(HistoryItem).ToList(),
                    AlarmItems = container.AlarmItems.ToList()
                }
            };
        }

        public ValueItemType GetValueItem(string id)
        {
            lock (this) return Containers(_Data.Root).SelectMany(c => c.ValueItems).FirstOrDefault(v => v.Id == id);
        }

        public HistoryItemType GetHistoryItem(string id)
        {
            HistoryData history = FindHistory(id);
            return history == null ? null : HistoryItem(history);
        }

        public AlarmItemType GetAlarmItem(string id)
        {
            return Containers(_Data.Root).SelectMany(c => c.AlarmItems).FirstOrDefault(a => a.Id == id);
        }

        /// <summary>Writes a value item that is writeable.</summary>
        public ResultType SetValue(string id, string value)
        {
            lock (this)
            {
                ValueItemType item = GetValueItem(id);
                if (item == null) return new ResultType { Id = id, Success = false, Message = "Unknown value item" };
                if (item.Writeable != 1) return new ResultType { Id = id, Success = false, Message = "Value item is read only" };
                item.Value = value;
                return new ResultType { Id = id, Success = true, Message = "" };
            }
        }

        /// <summary>The records of a history item, those in [from, to] where the range is specified; null for an unknown item.</summary>
        public HistoryRecordsType GetHistory(string id, bool specified, DateTime from, DateTime to)
        {
            HistoryData history = FindHistory(id);
            if (history == null) return null;
            return new HistoryRecordsType
            {
                ValueItemId = history.ValueItemId,
                Type = history.Type,
                Unit = history.Unit,
                List = history.Records.Where(r => !specified || (r.TimeStamp >= from && r.TimeStamp <= to)).ToList()
            };
        }

        /// <summary>Alarm events in the priority range, of one of the types (all for none), changed after the given LastUpdate (all for none).</summary>
        public List<AlarmEventsType> GetAlarmEvents(int priorityFrom, int priorityTo, List<string> types, string lastUpdate)
        {
            long since;
            if (!long.TryParse(lastUpdate, out since)) since = -1;
            lock (this)
            {
                return _Data.AlarmEvents
                    .Where(e => e.Priority >= priorityFrom && e.Priority <= priorityTo)
                    .Where(e => types == null || types.Count == 0 || types.Contains(e.Type))
                    .Where(e => e.Change > since)
                    .Select(AlarmEvent).ToList();
            }
        }

        /// <summary>Acknowledges an acknowledgeable alarm event: active becomes acknowledged, reset becomes normal.</summary>
        public ResultType Acknowledge(string id)
        {
            lock (this)
            {
                AlarmEventData alarm = _Data.AlarmEvents.FirstOrDefault(e => e.ID == id);
                if (alarm == null) return new ResultType { Id = id, Success = false, Message = "Unknown alarm event" };
                if (!alarm.Acknowledgeable) return new ResultType { Id = id, Success = false, Message = "Alarm event is not acknowledgeable" };
                alarm.State = alarm.State == 3 ? 0 : 2;
                alarm.Acknowledgeable = false;
                alarm.TimeStampTransition = DateTime.UtcNow;
                alarm.Change = ++_LastChange;
                return new ResultType { Id = id, Success = true, Message = "" };
            }
        }

        public List<string> GetAlarmEventTypes()
        {
            lock (this) return _Data.AlarmEvents.Select(e => e.Type).Distinct().ToList();
        }

        private static IEnumerable<ContainerData> Containers(ContainerData container)
        {
            return new[] { container }.Concat(container.Containers.SelectMany(Containers));
        }

        private HistoryData FindHistory(string id)
        {
            return Containers(_Data.Root).SelectMany(c => c.HistoryItems).FirstOrDefault(h => h.Id == id);
        }

        private static HistoryItemType HistoryItem(HistoryData h)
        {
            return new HistoryItemType { Id = h.Id, Name = h.Name, Description = h.Description, Type = h.Type, Unit = h.Unit, ValueItemId = h.ValueItemId };
        }

        private static AlarmEventsType AlarmEvent(AlarmEventData e)
        {
            return new AlarmEventsType
            {
                ID = e.ID, SourceID = e.SourceID, SourceName = e.SourceName, Message = e.Message, Priority = e.Priority,
                State = e.State, Type = e.Type, Acknowledgeable = e.Acknowledgeable,
                TimeStampOccurrence = e.TimeStampOccurrence, TimeStampTransition = e.TimeStampTransition
            };
        }
    }
}
