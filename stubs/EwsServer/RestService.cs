// Stand-in EWS server: its REST endpoint (the routes of IRestService of Client.Communication.Rest) over the EwsModel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Web;
using Client.Communication.Rest.Services;
using CommonTypes.DataExchange;

namespace EwsServer
{
    /// <summary>
    /// The routes of the client's IRestService on the server side: there "container/{id}" and
    /// "container/{id}?property={property}" (and the same for the items) are two operations a host can't
    /// tell apart, here each is one operation that answers the item, or the property when one is asked for.
    /// </summary>
    [ServiceContract(Name = "RestWebServices")]
    public interface IEwsRestService
    {
        [OperationContract]
        [WebGet(UriTemplate = "container/{id}?property={property}")]
        Stream json_GetContainer(string id, string property);

        [OperationContract]
        [WebGet(UriTemplate = "valueitem/{id}?property={property}")]
        Stream json_GetValueItem(string id, string property);

        [OperationContract]
        [WebGet(UriTemplate = "alarmitem/{id}?property={property}")]
        Stream json_GetAlarmItem(string id, string property);

        [OperationContract]
        [WebGet(UriTemplate = "historyitem/{id}?property={property}")]
        Stream json_GetHistoryItem(string id, string property);

        [OperationContract]
        [WebGet(UriTemplate = "/info", ResponseFormat = WebMessageFormat.Json)]
        WebServiceInformationResponse json_GetWebServiceInfo();

        [OperationContract]
        [WebGet(UriTemplate = "container", ResponseFormat = WebMessageFormat.Json)]
        ContainerItemResponse json_GetRootContainer();

        [OperationContract]
        [WebGet(UriTemplate = "value/{id}", ResponseFormat = WebMessageFormat.Json)]
        ValueResponse json_GetValue(string id);

        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "value/{id}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        SetValueResponse json_SetValue(string id, SetValueRequest value);

        [OperationContract]
        [WebGet(UriTemplate = "history/{id}?from={timeForm}&to={timeTo}", ResponseFormat = WebMessageFormat.Json)]
        HistoryResponse json_GetHistory(string id, DateTime timeForm, DateTime timeTo);

        [OperationContract]
        [WebGet(UriTemplate = "history/page/{reference}", ResponseFormat = WebMessageFormat.Json)]
        HistoryResponse json_GetHistory_paging(string reference);

        [OperationContract]
        [WebGet(UriTemplate = "alarmevents?from={prioFrom}&to={prioTo}&types={type}", ResponseFormat = WebMessageFormat.Json)]
        AlarmEventsResponse json_GetAlarmEvents(int prioFrom, int prioTo, string type);

        [OperationContract]
        [WebGet(UriTemplate = "updatedalarmevents?from={prioFrom}&to={prioTo}&types={type}&last={time}", ResponseFormat = WebMessageFormat.Json)]
        UpdatedAlarmEventsResponse json_GetUpdatedAlarmEvents(int prioFrom, int prioTo, string type, string time);

        [OperationContract]
        [WebGet(UriTemplate = "alarmevents/page/{reference}", ResponseFormat = WebMessageFormat.Json)]
        AlarmEventsResponse json_GetAlarmEvents_paging(string reference);

        [OperationContract]
        [WebGet(UriTemplate = "updatedalarmevents/page/{reference}", ResponseFormat = WebMessageFormat.Json)]
        UpdatedAlarmEventsResponse json_GetUpdatedAlarmEvents_paging(string reference);

        [OperationContract]
        [WebGet(UriTemplate = "alarmeventtypes", ResponseFormat = WebMessageFormat.Json)]
        AlarmEventTypesResponse json_GetAlarmEventTypes();

        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "acknowledgealarmevent/{id}", ResponseFormat = WebMessageFormat.Json)]
        AcknowledgeAlarmEventResponse json_AcknowledgeAlarmEvent(string id);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RestService : IEwsRestService
    {
        private readonly EwsModel _Model;
        private readonly BasicAuthentication _Authentication;

        public RestService(EwsModel model, BasicAuthentication authentication)
        {
            _Model = model;
            _Authentication = authentication;
        }

        public Stream json_GetContainer(string id, string property)
        {
            return property == null ? Json(GetContainer(id)) : Json(Property(_Model.GetContainer(id), property));
        }

        public Stream json_GetValueItem(string id, string property)
        {
            return property == null ? Json(GetValueItem(id)) : Json(Property(_Model.GetValueItem(id), property));
        }

        public Stream json_GetAlarmItem(string id, string property)
        {
            return property == null ? Json(GetAlarmItem(id)) : Json(Property(_Model.GetAlarmItem(id), property));
        }

        public Stream json_GetHistoryItem(string id, string property)
        {
            return property == null ? Json(GetHistoryItem(id)) : Json(Property(_Model.GetHistoryItem(id), property));
        }

        public WebServiceInformationResponse json_GetWebServiceInfo()
        {
            if (!Authorized()) return null;
            return new WebServiceInformationResponse
            {
                MajorVersion = "1",
                MinorVersion = "2",
                UsedNamespace = Client.Communication.Soap.Services.DataExchangeNamespace.Value,
                DirectPropertyAccess = true,
                SupportedOperations = EwsModel.Operations.ToArray(),
                SupportedProtocols = new[] { "REST" }
            };
        }

        private ContainerItemResponse GetContainer(string id)
        {
            if (!Authorized()) return null;
            ContainerItemType container = _Model.GetContainer(id);
            return new ContainerItemResponse { Item = container, Error = container == null ? Error(id, "Unknown container") : null };
        }

        public ContainerItemResponse json_GetRootContainer()
        {
            return GetContainer("");
        }

        private ValueItemResponse GetValueItem(string id)
        {
            if (!Authorized()) return null;
            ValueItemType item = _Model.GetValueItem(id);
            return new ValueItemResponse { Item = item, Error = item == null ? Error(id, "Unknown value item") : null };
        }

        private AlarmItemResponse GetAlarmItem(string id)
        {
            if (!Authorized()) return null;
            AlarmItemType item = _Model.GetAlarmItem(id);
            return new AlarmItemResponse { Item = item, Error = item == null ? Error(id, "Unknown alarm item") : null };
        }

        private HistoryItemResponse GetHistoryItem(string id)
        {
            if (!Authorized()) return null;
            HistoryItemType item = _Model.GetHistoryItem(id);
            return new HistoryItemResponse { Item = item, Error = item == null ? Error(id, "Unknown history item") : null };
        }

        public ValueResponse json_GetValue(string id)
        {
            if (!Authorized()) return null;
            ValueItemType item = _Model.GetValueItem(id);
            if (item == null) return new ValueResponse { Error = Error(id, "Unknown value item") };
            return new ValueResponse { Value = new ValueTypeStateful { Id = id, Value = item.Value, State = item.State } };
        }

        public SetValueResponse json_SetValue(string id, SetValueRequest value)
        {
            if (!Authorized()) return null;
            return new SetValueResponse { Result = _Model.SetValue(id, value.Value) };
        }

        public HistoryResponse json_GetHistory(string id, DateTime timeForm, DateTime timeTo)
        {
            if (!Authorized()) return null;
            bool specified = timeForm != DateTime.MinValue && timeTo != DateTime.MinValue;
            HistoryRecordsType records = _Model.GetHistory(id, specified, timeForm, timeTo);
            if (records == null) return new HistoryResponse { Errors = new List<ErrorResultType> { Error(id, "Unknown history item") } };
            return new HistoryResponse
            {
                Status = new HistoryResponseStatusType { MoreDataAvailable = false, TimeFrom = timeForm, TimeTo = timeTo },
                Records = records,
                Errors = new List<ErrorResultType>()
            };
        }

        public HistoryResponse json_GetHistory_paging(string reference)
        {
            return new HistoryResponse { Errors = new List<ErrorResultType> { Error(reference, "Unknown paging reference") } };
        }

        public AlarmEventsResponse json_GetAlarmEvents(int prioFrom, int prioTo, string type)
        {
            if (!Authorized()) return null;
            return new AlarmEventsResponse { Status = AlarmStatus(), Alarms = AlarmEvents(prioFrom, prioTo, type, null), Errors = new List<ErrorResultType>() };
        }

        public UpdatedAlarmEventsResponse json_GetUpdatedAlarmEvents(int prioFrom, int prioTo, string type, string time)
        {
            if (!Authorized()) return null;
            return new UpdatedAlarmEventsResponse { Status = AlarmStatus(), Alarms = AlarmEvents(prioFrom, prioTo, type, time ?? ""), Errors = new List<ErrorResultType>() };
        }

        public AlarmEventsResponse json_GetAlarmEvents_paging(string reference)
        {
            return new AlarmEventsResponse { Errors = new List<ErrorResultType> { Error(reference, "Unknown paging reference") } };
        }

        public UpdatedAlarmEventsResponse json_GetUpdatedAlarmEvents_paging(string reference)
        {
            return new UpdatedAlarmEventsResponse { Errors = new List<ErrorResultType> { Error(reference, "Unknown paging reference") } };
        }

        public AlarmEventTypesResponse json_GetAlarmEventTypes()
        {
            if (!Authorized()) return null;
            return new AlarmEventTypesResponse { Types = _Model.GetAlarmEventTypes() };
        }

        public AcknowledgeAlarmEventResponse json_AcknowledgeAlarmEvent(string id)
        {
            if (!Authorized()) return null;
            ResultType result = _Model.Acknowledge(id);
            return new AcknowledgeAlarmEventResponse { Id = result.Id, Success = result.Success, Message = result.Message, Result = result };
        }

        private AlarmResponseStatusType AlarmStatus()
        {
            return new AlarmResponseStatusType { LastUpdate = _Model.LastUpdate, MoreDataAvailable = false, NeedsRefresh = false };
        }

        private List<AlarmEventsType> AlarmEvents(int prioFrom, int prioTo, string type, string lastUpdate)
        {
            return _Model.GetAlarmEvents(prioFrom, prioTo, string.IsNullOrEmpty(type) ? null : new List<string> { type }, lastUpdate);
        }

        private PropertyResponse Property(object item, string property)
        {
            if (!Authorized()) return null;
            var member = item == null ? null : item.GetType().GetProperty(property ?? "");
            return new PropertyResponse { Name = property, Value = member == null ? null : Convert.ToString(member.GetValue(item, null)) };
        }

        private static Stream Json<T>(T response)
        {
            MemoryStream stream = new MemoryStream();
            new DataContractJsonSerializer(typeof(T)).WriteObject(stream, response);
            stream.Position = 0;
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";
            return stream;
        }

        private static ErrorResultType Error(string id, string message)
        {
            return new ErrorResultType { Id = id, Message = message };
        }

        private bool Authorized()
        {
            var context = WebOperationContext.Current;
            return _Authentication.Check(context.IncomingRequest.Headers[HttpRequestHeader.Authorization], context.OutgoingResponse.Headers, status => context.OutgoingResponse.StatusCode = status);
        }
    }
}
