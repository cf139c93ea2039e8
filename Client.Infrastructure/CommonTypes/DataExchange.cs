/*
 * Plain data types of EWS DataExchange requests and responses, used both by the SOAP contract and
 * by IClientCommunication. Apart from ResultType they carry no serialization attributes, just
 * public get/set properties. Several types extend a smaller one: ContainerItemType adds its child
 * items, ValueItemType adds Value and State, and ValueTypeStateful adds State. A writer sends
 * ValueTypeStateless through SetValues, while GetValues returns the stateful form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CommonTypes.DataExchange
{
    // The EWS DataExchange data types.

    public class ErrorResultType
    {
        /// <summary>
        /// Pairs an Id with a Message; the Errors lists of the container, item and value responses
        /// hold these next to what was returned.
        /// </summary>
        public string Id { get; set; }
        public string Message { get; set; }
    }

    /// <summary>A data contract: REST responses derive from it.</summary>
    [DataContract]
    public class ResultType
    {
        /// <summary>
        /// Under [DataContract], DataContractSerializer writes only members marked [DataMember], so
        /// a property added without it is left out.
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public string Message { get; set; }
    }

    public class ContainerItemSimpleType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
    }

    public class ContainerItemType : ContainerItemSimpleType
    {
        /// <summary>
        /// Children come back as ContainerItemSimpleType, which has no Items of its own, so one
        /// ContainerItemType holds a single level.
        /// </summary>
        public ContainerItemTypeItems Items { get; set; }
    }

    public class ContainerItemTypeItems
    {
        public List<ContainerItemSimpleType> ContainerItems { get; set; }
        /// <summary>
        /// ValueItemTypeBase lacks Value and State, unlike the ValueItemType entries of
        /// ArrayOfItemType.
        /// </summary>
        public List<ValueItemTypeBase> ValueItems { get; set; }
        public List<HistoryItemType> HistoryItems { get; set; }
        public List<AlarmItemType> AlarmItems { get; set; }
    }

    public class ValueItemTypeBase
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Unit { get; set; }
        /// <summary>0: read only, 1: writeable</summary>
        public int Writeable { get; set; }
    }

    public class ValueItemType : ValueItemTypeBase
    {
        /// <summary>
        /// Value is text whatever the item's Type; State is a number that ValueItemStateConverter
        /// names, for example 0 as Good.
        /// </summary>
        public string Value { get; set; }
        public int State { get; set; }
    }

    public class HistoryItemType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Unit { get; set; }
        public string ValueItemId { get; set; }
    }

    public class AlarmItemType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int State { get; set; }
        public string ValueItemId { get; set; }
    }

    public class ArrayOfItemType
    {
        public List<ValueItemType> ValueItems { get; set; }
        public List<HistoryItemType> HistoryItems { get; set; }
        public List<AlarmItemType> AlarmItems { get; set; }
    }

    public class ValueTypeStateless
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }

    public class ValueTypeStateful : ValueTypeStateless
    {
        public int State { get; set; }
    }

    public class HistoryParameter
    {
        public string Id { get; set; }
        public string MoreDataRef { get; set; }
    }

    public class HistoryFilter
    {
        public DateTime TimeFrom { get; set; }
        /// <summary>
        /// DateTime cannot be null, so each time has a flag telling whether it is set; an unset
        /// time holds DateTime.MinValue, which Validation.ValidateDate treats as not set.
        /// </summary>
        public bool TimeFromSpecified { get; set; }
        public DateTime TimeTo { get; set; }
        public bool TimeToSpecified { get; set; }
    }

    public class HistoryResponseStatusType
    {
        public bool MoreDataAvailable { get; set; }
        public string MoreDataRef { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }
    }

    public class HistoryRecordsType
    {
        public string ValueItemId { get; set; }
        public string Type { get; set; }
        public string Unit { get; set; }
        public List<HistoryRecordType> List { get; set; }
    }

    public class HistoryRecordType
    {
        public string Value { get; set; }
        public int State { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    public class AlarmEventsParameter
    {
        public string MoreDataRef { get; set; }
    }

    public class UpdatedAlarmEventsParameter
    {
        /// <summary>
        /// A string, like AlarmResponseStatusType.LastUpdate, not a DateTime.
        /// </summary>
        public string LastUpdate { get; set; }
        public string MoreDataRef { get; set; }
    }

    public class AlarmEventsFilter
    {
        /// <summary>
        /// Both default to 0 when a caller leaves them unset.
        /// </summary>
        public int PriorityFrom { get; set; }
        public int PriorityTo { get; set; }
        public List<string> Types { get; set; }
    }

    public class AlarmResponseStatusType
    {
        public bool MoreDataAvailable { get; set; }
        public string MoreDataRef { get; set; }
        public string LastUpdate { get; set; }
        public bool NeedsRefresh { get; set; }
    }

    public class AlarmEventsType
    {
        /// <summary>
        /// Spelled ID, unlike the Id used in the other types.
        /// </summary>
        public string ID { get; set; }
        public string SourceID { get; set; }
        public string SourceName { get; set; }
        public string Message { get; set; }
        public int Priority { get; set; }
        public int State { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// AcknowledgeAlarmEvents takes a list of id strings rather than these objects.
        /// </summary>
        public bool Acknowledgeable { get; set; }
        public DateTime TimeStampOccurrence { get; set; }
        public DateTime TimeStampTransition { get; set; }
    }
}
