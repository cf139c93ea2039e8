using System;
using System.Collections.Generic;
using System.ServiceModel.Web;

using CommonTypes.DataExchange;
using System.Runtime.Serialization;

namespace Client.Communication.Rest.Services
{
  /// <summary>
  /// contains information about faults
  /// </summary>
  [DataContract]
  public class ErrorDetail
  {
    /// <summary>
    /// With no Name given, the JSON member name is the property name, so renaming this property
    /// changes the wire format.
    /// </summary>
    [DataMember]
    public string Faultcode { get; set; }
    /// <summary>
    /// Not marked IsRequired, so a fault body without this member still deserializes and leaves it
    /// null.
    /// </summary>
    [DataMember]
    public string Faultstring { get; set; }
  }

  ////serviceinformation
  /// <summary>
  /// conatins information about the webservice
  /// </summary>
  [DataContract]
  public class WebServiceInformationResponse
  {
    /// <summary>
    /// Versions travel as strings, so numeric comparison needs parsing first.
    /// </summary>
    [DataMember]
    public string MajorVersion { get; set; }
    [DataMember]
    public string MinorVersion { get; set; }
    /// <summary>
    /// As with every member here, renaming the property renames the JSON member and breaks matching
    /// with the server.
    /// </summary>
    [DataMember]
    public string UsedNamespace { get; set; }

    /// <summary>
    /// A missing member deserializes to false, so an absent flag looks the same as the server
    /// reporting false.
    /// </summary>
    [DataMember]
    public bool DirectPropertyAccess { get; set; }

    /// <summary>
    /// Arrays stay null rather than empty when the member is absent from the JSON, so check for
    /// null before iterating.
    /// </summary>
    [DataMember]
    public string[] SupportedOperations { get; set; }
    /// <summary>
    /// Members without an Order are serialized alphabetically, not in declaration order.
    /// </summary>
    [DataMember]
    public string[] SupportedProtocols { get; set; }
  }

  ////containeritem
  /// <summary>
  /// container item 
  /// </summary>
  [DataContract]
  public class ContainerItemResponse
  {
    /// <summary>
    /// item
    /// </summary>
    [DataMember]
    public ContainerItemType Item { get; set; }
    /// <summary>
    /// error
    /// </summary>
    [DataMember]
    public ErrorResultType Error { get; set; }
  }

  /// <summary>
  /// container item request
  /// one or multiple ids
  /// </summary>
  [DataContract]
  public class ContainerItemsRequest
  {
    /// <summary>
    /// id
    /// </summary>
    [DataMember]
    public List<string> Ids { get; set; }
  }

  /// <summary>
  /// container item response
  /// </summary>
  [DataContract]
  public class ContainerItemsResponse
  {
    #region Fields
    /// <summary>
    /// items
    /// </summary>
    [DataMember]
    public List<ContainerItemType> Items { get; set; }

    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public List<ErrorResultType> Errors { get; set; }
    #endregion
  }

  ////valueitem
  /// <summary>
  /// value item
  /// </summary>
  [DataContract]
  public class ValueItemResponse
  {
    #region Fields
    /// <summary>
    /// item
    /// </summary>
    [DataMember]
    public ValueItemType Item { get; set; }

    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public ErrorResultType Error { get; set; }
    #endregion
  }

  ////alarmitem
  /// <summary>
  /// alarm item
  /// </summary>
  [DataContract]
  public class AlarmItemResponse
  {
    #region Fields
    /// <summary>
    /// item
    /// </summary>
    [DataMember]
    public AlarmItemType Item { get; set; }

    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public ErrorResultType Error { get; set; }
    #endregion
  }

  ////historyitem
  /// <summary>
  /// history item
  /// </summary>
  [DataContract]
  public class HistoryItemResponse
  {
    #region Fields
    /// <summary>
    /// item
    /// </summary>
    [DataMember]
    public HistoryItemType Item { get; set; }

    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public ErrorResultType Error { get; set; }
    #endregion
  }

  ////mixeditem
  /// <summary>
  /// item request
  /// one or multiple ids
  /// </summary>
  [DataContract]
  public class ItemsRequest
  {
    /// <summary>
    /// id
    /// </summary>
    [DataMember]
    public List<string> Ids { get; set; }
  }

  /// <summary>
  /// item response
  /// </summary>
  [DataContract]
  public class ItemsResponse
  {
    #region Fields
    /// <summary>
    /// value items
    /// </summary>
    [DataMember]
    public List<ValueItemType> ValueItems { get; set; }

    /// <summary>
    /// history items
    /// </summary>
    [DataMember]
    public List<HistoryItemType> HistoryItems { get; set; }

    /// <summary>
    /// alarm items
    /// </summary>
    [DataMember]
    public List<AlarmItemType> AlarmItems { get; set; }

    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public List<ErrorResultType> Errors { get; set; }
    #endregion
  }

  ////value
  /// <summary>
  /// value response
  /// </summary>
  [DataContract]
  public class ValueResponse
  {
    #region Fields
    /// <summary>
    /// value
    /// </summary>
    [DataMember]
    public ValueTypeStateful Value { get; set; }

    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public ErrorResultType Error { get; set; }
    #endregion
  }

  /// <summary>
  /// value request
  /// </summary>
  [DataContract]
  public class ValuesRequest
  {
    /// <summary>
    /// id
    /// </summary>
    [DataMember]
    public List<string> Ids { get; set; }
  }

  /// <summary>
  /// values response
  /// </summary>
  [DataContract]
  public class ValuesResponse
  {
    #region Fields
    /// <summary>
    /// Value
    /// </summary>
    [DataMember]
    public List<ValueTypeStateful> Values { get; set; }

    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public List<ErrorResultType> Errors { get; set; }
    #endregion
  }

  ////setvalue
  /// <summary>
  /// set value request
  /// </summary>  
  [DataContract]
  public class SetValueRequest
  {
    /// <summary>
    /// value as String
    /// </summary>
    [DataMember]
    public string Value { get; set; }
  }

  /// <summary>
  /// set value response
  /// </summary>
  [DataContract]
  public class SetValueResponse
  {
    /// <summary>
    /// result
    /// </summary>
    [DataMember]
    public ResultType Result { get; set; }
  }

  /// <summary>
  /// set values request
  /// </summary>
  [DataContract]
  public class SetValuesRequest
  {
    /// <summary>
    /// values to set
    /// </summary>
    [DataMember]
    public List<ValueTypeStateless> Pairs { get; set; }
  }

  /// <summary>
  /// set values response
  /// </summary>
  [DataContract]
  public class SetValuesResponse
  {
    /// <summary>
    /// results
    /// </summary>
    [DataMember]
    public List<ResultType> Results { get; set; }
  }

  ////historyitems
  #region History
  /// <summary>
  /// history request
  /// </summary>
  [DataContract]
  public class HistoryRequest
  {
    /// <summary>
    /// parameter
    /// </summary>
    [DataMember]
    public HistoryParameter Parameter{ get; set; }

    /// <summary>
    /// required filter
    /// </summary>
    [DataMember(IsRequired=true)]
    public HistoryFilter Filter { get; set; }
  }

  /// <summary>
  /// history response
  /// </summary>
  [DataContract]
  public class HistoryResponse
  {
    /// <summary>
    /// status information
    /// </summary>
    [DataMember]
    public HistoryResponseStatusType Status { get; set; }
    /// <summary>
    /// history records
    /// </summary>
    [DataMember]
    public HistoryRecordsType Records { get; set; }
    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public List<ErrorResultType> Errors { get; set; }
  }
  #endregion

  ////alarmevents
  #region AlarmEvents
  /// <summary>
  /// alarmevents request
  /// </summary>
  [DataContract]
  public class AlarmEventsRequest
  {
    /// <summary>
    /// parameter
    /// </summary>
    [DataMember]
    public AlarmEventsParameter Parameter { get; set; }

    /// <summary>
    /// filter
    /// </summary>
    [DataMember]
    public AlarmEventsFilter Filter { get; set; }
  }

  /// <summary>
  /// alarmevents response
  /// </summary>
  [DataContract]
  public class AlarmEventsResponse
  {
    /// <summary>
    /// status information
    /// </summary>
    [DataMember]
    public AlarmResponseStatusType Status { get; set; }
    /// <summary>
    /// alarms
    /// </summary>
    [DataMember]
    public List<AlarmEventsType> Alarms { get; set; }
    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public List<ErrorResultType> Errors { get; set; }
  }

  /// <summary>
  /// updatedalarmevents request
  /// </summary>
  [DataContract]
  public class UpdatedAlarmEventsRequest
  {
    /// <summary>
    /// parameter
    /// </summary>
    [DataMember]
    public UpdatedAlarmEventsParameter Parameter { get; set; }

    /// <summary>
    /// filter
    /// </summary>
    [DataMember]
    public AlarmEventsFilter Filter { get; set; }
  }

  /// <summary>
  /// updatedalarmevents response
  /// </summary>
  [DataContract]
  public class UpdatedAlarmEventsResponse
  {
    /// <summary>
    /// status information
    /// </summary>
    [DataMember]
    public AlarmResponseStatusType Status { get; set; }
    /// <summary>
    /// alarms
    /// </summary>
    [DataMember]
    public List<AlarmEventsType> Alarms { get; set; }
    /// <summary>
    /// errors
    /// </summary>
    [DataMember]
    public List<ErrorResultType> Errors { get; set; }
  }

  /// <summary>  
  /// acknowledge alarm event response
  /// </summary>
  [DataContract]
  public class AcknowledgeAlarmEventResponse : ResultType
  {
    /// <summary>
    /// result
    /// </summary>
    [DataMember]
    public ResultType Result { get; set; }
  }

  /// <summary>
  /// acknowledge alarm events request
  /// </summary>
  [DataContract]
  public class AcknowledgeAlarmEventsRequest
  {
    /// <summary>
    /// id
    /// </summary>
    [DataMember]
    public List<string> Ids { get; set; }
  }

  /// <summary>
  /// acknowledge alarm events response
  /// </summary>
  [DataContract]
  public class AcknowledgeAlarmEventsResponse
  {
    /// <summary>
    /// results
    /// </summary>
    [DataMember]
    public List<ResultType> Results { get; set; }
  }

  /// <summary>
  /// alarm event types response
  /// </summary>
  [DataContract]
  public class AlarmEventTypesResponse
  {
    /// <summary>
    /// types
    /// </summary>
    [DataMember]
    public List<string> Types { get; set; }

    /// <summary>
    /// error
    /// </summary>
    [DataMember]
    public ErrorResultType Error { get; set; }
  }
  #endregion

  ////properties
  #region Properties
  /// <summary>
  /// properties response
  /// </summary>
  [DataContract]
  public class PropertiesResponse
  {
    /// <summary>
    /// containerItemProperties
    /// </summary>
    [DataMember]
    public List<string> ContainerItems { get; set; }

    /// <summary>
    /// valueItemProperties
    /// </summary>
    [DataMember]
    public List<string> ValueItems { get; set; }

    /// <summary>
    /// alarmItemProperties
    /// </summary>
    [DataMember]
    public List<string> AlarmItems { get; set; }

    /// <summary>
    /// historyItemProperties
    /// </summary>
    [DataMember]
    public List<string> HistoryItems { get; set; }
  }

  /// <summary>
  /// property response
  /// </summary>
  [DataContract]
  public class PropertyResponse
  {
    /// <summary>
    /// name
    /// </summary>
    [DataMember]
    public string Name { get; set; }

    /// <summary>
    /// value
    /// </summary>
    [DataMember]
    public string Value { get; set; }
  }
  #endregion
}
