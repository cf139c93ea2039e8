using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace Client.Communication.Rest.Services
{
  /// <summary>
  /// describes all available operations of the IDB REST web service
  /// </summary>
  [ServiceContract(Name = "RestWebServices")]
  public interface IRestService
  {
    #region Containeritems, mixedItems and Direct property access
    /// <summary>
    /// this function provides direct property access to container items
    /// input:
    ///   id - identifier of the container item
    ///   property - property that has to be returned
    /// output:
    ///   a json property
    /// </summary>  
    [OperationContract]
    [WebGet(UriTemplate = "container/{id}?property={property}", ResponseFormat = WebMessageFormat.Json)]
    PropertyResponse json_GetResourceProperty_containerItem(string id, string property);

    /// <summary>
    /// this function provides direct property access to value items
    /// input:
    ///   id - identifier of the value item
    ///   property - property that has to be returned
    /// output:
    ///   a json property
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "valueitem/{id}?property={property}", ResponseFormat = WebMessageFormat.Json)]
    PropertyResponse json_GetResourceProperty_valueItem(string id, string property);

    /// <summary>
    /// this function provides direct property access to alarm items
    /// input:
    ///   id - identifier of the alarm item
    ///   property - property that has to be returned
    /// output:
    ///   a json property
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "alarmitem/{id}?property={property}", ResponseFormat = WebMessageFormat.Json)]
    PropertyResponse json_GetResourceProperty_alarmItem(string id, string property);

    /// <summary>
    /// this function provides direct property access to history items
    /// input:
    ///   id - identifier of the history item
    ///   property - property that has to be returned
    /// output:
    ///   a json property
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "historyitem/{id}?property={property}", ResponseFormat = WebMessageFormat.Json)]
    PropertyResponse json_GetResourceProperty_historyItem(string id, string property);


    /// <summary>
    /// this function provides general information about the webservice and the underlying data representation
    /// input:
    ///   -
    /// output:
    ///   webService
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "/info", ResponseFormat = WebMessageFormat.Json)]
    WebServiceInformationResponse json_GetWebServiceInfo();



    /// <summary>
    /// this function provides all properties of given container item
    /// input:
    ///   id - identifier of the container item
    /// output:
    ///   ContainerItem
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "container/{id}", ResponseFormat = WebMessageFormat.Json)]
    ContainerItemResponse json_GetContainer(string id);

    /// <summary>
    /// this is a convinience function to get the root container, so no id is needed
    /// input:
    ///   -
    /// output:
    ///   containerItem -> root container
    /// </summary>  
    [OperationContract]
    [WebGet(UriTemplate = "container", ResponseFormat = WebMessageFormat.Json)]
    ContainerItemResponse json_GetRootContainer();

    /// <summary>
    /// this function provides all properties of given value item
    /// input:
    ///   id - identifier of the value item
    /// output:
    ///   valueItem
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "valueitem/{id}", ResponseFormat = WebMessageFormat.Json)]
    ValueItemResponse json_GetValueItem(string id);

    /// <summary>
    /// this function provides all properties of given alarm item
    /// input:
    ///   id - identifier of the alarm item
    /// output:
    ///   alarmItem
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "alarmitem/{id}", ResponseFormat = WebMessageFormat.Json)]
    AlarmItemResponse json_GetAlarmItem(string id);

    /// <summary>
    /// this function provides all properties of given history item
    /// input:
    ///   id - identifier of the history item
    /// output:
    ///   historyItem
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "historyitem/{id}", ResponseFormat = WebMessageFormat.Json)]
    HistoryItemResponse json_GetHistoryItem(string id);



    /// <summary>
    /// this function provieds the value of a variable bound to a given value item,
    /// including date and timestamp as well as flags as quality, 
    /// whether the value is actual (has been updated) and 
    /// whether the value is valid (otherwise errors have to be reported)
    /// 
    /// input:
    ///   id - identifier of the value item
    /// output:
    ///   status
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "value/{id}", ResponseFormat = WebMessageFormat.Json)]
    ValueResponse json_GetValue(string id);

    /// <summary>
    /// this function allows to give a continuous value to an value item; 
    /// in case the value item is not writable or is an enumeration, 
    /// this function will fail with an appropriate error message;
    /// in addition to the value itself, date and time statmps as well as flags as quality 
    /// can provided to describe the true origin of the value; 
    /// these parameters may be ignored by web services with can provide only "now" 
    /// 
    /// input: 
    ///   id - identifier of the value item
    ///   value -> status
    /// output:
    ///   result
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "PUT", UriTemplate = "value/{id}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
    SetValueResponse json_SetValue(string id, SetValueRequest value);
    #endregion

    #region HistoryItems
    /// <summary>
    /// this functin provides a filtered query of history records, 
    /// with a defined time range given by two date and time parameters (from and to)
    /// 
    /// the most recent value for a variable prior to the defined time range has to be provided
    /// in addition to the defined time range to provide the value for a variable at the start time
    /// 
    /// input:
    ///   id - identifer of the history item 
    ///   timeForm - from
    ///   timeTo - to
    /// output:
    ///   historyResponse
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "history/{id}?from={timeForm}&to={timeTo}", ResponseFormat = WebMessageFormat.Json)]
    HistoryResponse json_GetHistory(string id, DateTime timeForm, DateTime timeTo);

    /// <summary>
    /// input: 
    ///   reference - -> historyResponse.Status.First.Value (reference of the page)
    /// output:
    ///   historyResponse
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "history/page/{reference}", ResponseFormat = WebMessageFormat.Json)]
    HistoryResponse json_GetHistory_paging(string reference);
    #endregion

    #region AlarmEvents
    /// <summary>
    /// this functions provides a filtered query of Alarm Events
    /// with a defined priority range given by two integer parameters (priority max and priority min)
    /// 
    ///   prioFrom - priority Max
    ///   prioTo - priority min
    ///   type - array of events to cover;
    ///          if empty, all event types are covered;
    ///          events have to be mentioned with their type names as well namespaces (e.g. "OPC.SimaticHmiRtAlarm")
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "alarmevents?from={prioFrom}&to={prioTo}&types={type}", ResponseFormat = WebMessageFormat.Json)]
    AlarmEventsResponse json_GetAlarmEvents(int prioFrom, int prioTo, string type);

    /// <summary>
    /// the sevice provides only alarms that have been updated/changed or are new 
    /// in comparison to a given reference time in the past
    /// the time information could have been provided by a previous get alarm call;
    /// only alarm events that have the last modification time (ModificationTime property) newer 
    /// than the given point of reference are reported  
    /// 
    /// input:
    ///   prioFrom - priority max
    ///   prioTo - priority min
    ///   type - array of events to cover;
    ///          if empty, all event types are covered;
    ///          events have to be mentioned with their type names as well namespaces (e.g. "OPC.SimaticHmiRtAlarm")
    ///   time - last returned alarmEventsResponse.ModificationTime (there is one AlarmEventsResponse for each alarm)
    /// output:
    ///   alarmEventsResponse
    ///   
    /// Important:
    ///  All parameters have to be set e.g. even if the time shouldn't be used.
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "updatedalarmevents?from={prioFrom}&to={prioTo}&types={type}&last={time}", ResponseFormat = WebMessageFormat.Json)]
    UpdatedAlarmEventsResponse json_GetUpdatedAlarmEvents(int prioFrom, int prioTo, string type, string time);

    /// <summary>
    /// input:
    ///   reference - -> alarmEventsResponse.Status.MoreInformation (reference of the page)
    /// output:
    ///   alarmEventsResponse
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "alarmevents/page/{reference}", ResponseFormat = WebMessageFormat.Json)]
    AlarmEventsResponse json_GetAlarmEvents_paging(string reference);

    /// <summary>
    /// input:
    ///   reference - -> updatedAlarmEventsResponse.Status.MoreInformation (reference of the page)
    /// output:
    ///   updatedAlarmEventsResponse
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "updatedalarmevents/page/{reference}", ResponseFormat = WebMessageFormat.Json)]
    UpdatedAlarmEventsResponse json_GetUpdatedAlarmEvents_paging(string reference);

    /// <summary>
    /// this function provides the information,which kinds of alarm events are provided by the server
    /// Examples: OPC.SimaticHmiRtAlarm, OPC.SimaticHmiRtWarning
    /// 
    /// input:
    ///   -
    /// output:
    ///   alarmEventTypesResponse
    /// </summary>
    [OperationContract]
    [WebGet(UriTemplate = "alarmeventtypes", ResponseFormat = WebMessageFormat.Json)]
    AlarmEventTypesResponse json_GetAlarmEventTypes();

    /// <summary>
    /// this function can be used, to acknowledge an alarm event.
    /// 
    /// input:
    ///   id - the Id of the AlarmEvent
    /// output:
    ///   acknowledgeAlarmEventResponse
    /// </summary>
    [OperationContract]
    [WebInvoke(Method = "PUT", UriTemplate = "acknowledgealarmevent/{id}", ResponseFormat = WebMessageFormat.Json)]
    AcknowledgeAlarmEventResponse json_AcknowledgeAlarmEvent(string id);
    #endregion
  }
}
