// Stand-in EWS server: its SOAP endpoint (the DataExchange contract of Client.Communication.Soap) over the
// EwsModel, and the optional Basic authentication of both endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using Client.Communication.Soap.Services;
using CommonTypes.DataExchange;

namespace EwsServer
{
    /// <summary>HTTP Basic authentication; every request passes when no user is set.</summary>
    public class BasicAuthentication
    {
        private readonly string _Expected;

        public BasicAuthentication(string username, string password)
        {
            _Expected = username == null ? null : "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
        }

        /// <summary>True when the Authorization header holds the credentials; else answers 401 through the headers given.</summary>
        public bool Check(string authorization, WebHeaderCollection responseHeaders, Action<HttpStatusCode> setStatus)
        {
            if (_Expected == null || _Expected == authorization) return true;
            responseHeaders[HttpResponseHeader.WwwAuthenticate] = "Basic realm=\"EWS\"";
            setStatus(HttpStatusCode.Unauthorized);
            return false;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, Namespace = DataExchangeNamespace.Value)]
    public class SoapService : IDataExchange
    {
        private readonly EwsModel _Model;
        private readonly BasicAuthentication _Authentication;

        public SoapService(EwsModel model, BasicAuthentication authentication)
        {
            _Model = model;
            _Authentication = authentication;
        }

        public WebServiceInformationType GetWebServiceInformation()
        {
            if (!Authorized()) return null;
            return new WebServiceInformationType { MajorVersion = "1", MinorVersion = "2", UsedNamespace = DataExchangeNamespace.Value, SupportedOperations = EwsModel.Operations };
        }

        public ContainerItemsResponse GetContainerItems(List<string> ids)
        {
            if (!Authorized()) return null;
            var response = new ContainerItemsResponse { Items = new List<ContainerItemType>(), Errors = new List<ErrorResultType>() };
            foreach (string id in ids)
            {
                ContainerItemType container = _Model.GetContainer(id);
                if (container != null) response.Items.Add(container);
                else response.Errors.Add(new ErrorResultType { Id = id, Message = "Unknown container" });
            }
            return response;
        }

        public ItemsResponse GetItems(List<string> ids)
        {
            if (!Authorized()) return null;
            var items = new ArrayOfItemType { ValueItems = new List<ValueItemType>(), HistoryItems = new List<HistoryItemType>(), AlarmItems = new List<AlarmItemType>() };
            var errors = new List<ErrorResultType>();
            foreach (string id in ids)
            {
                ValueItemType value = _Model.GetValueItem(id);
                HistoryItemType history = _Model.GetHistoryItem(id);
                AlarmItemType alarm = _Model.GetAlarmItem(id);
                if (value != null) items.ValueItems.Add(value);
                if (history != null) items.HistoryItems.Add(history);
                if (alarm != null) items.AlarmItems.Add(alarm);
                if (value == null && history == null && alarm == null) errors.Add(new ErrorResultType { Id = id, Message = "Unknown item" });
            }
            return new ItemsResponse { Items = items, Errors = errors };
        }

        public ValuesResponse GetValues(List<string> ids)
        {
            if (!Authorized()) return null;
            var response = new ValuesResponse { Values = new List<ValueTypeStateful>(), Errors = new List<ErrorResultType>() };
            foreach (string id in ids)
            {
                ValueItemType item = _Model.GetValueItem(id);
                if (item != null) response.Values.Add(new ValueTypeStateful { Id = id, Value = item.Value, State = item.State });
                else response.Errors.Add(new ErrorResultType { Id = id, Message = "Unknown value item" });
            }
            return response;
        }

        public List<ResultType> SetValues(List<ValueTypeStateless> values)
        {
            if (!Authorized()) return null;
            return values.Select(v => _Model.SetValue(v.Id, v.Value)).ToList();
        }

        public HistoryResponse GetHistory(HistoryParameter parameter, HistoryFilter filter)
        {
            if (!Authorized()) return null;
            bool specified = filter != null && filter.TimeFromSpecified && filter.TimeToSpecified;
            HistoryRecordsType records = _Model.GetHistory(parameter.Id, specified, specified ? filter.TimeFrom : DateTime.MinValue, specified ? filter.TimeTo : DateTime.MaxValue);
            if (records == null) throw new FaultException("Unknown history item: " + parameter.Id);
            var status = new HistoryResponseStatusType { MoreDataAvailable = false, TimeFrom = specified ? filter.TimeFrom : DateTime.MinValue, TimeTo = specified ? filter.TimeTo : DateTime.MaxValue };
            return new HistoryResponse { Status = status, Records = records };
        }

        public AlarmEventsResponse GetAlarmEvents(AlarmEventsParameter parameter, AlarmEventsFilter filter)
        {
            return AlarmEvents(filter, null);
        }

        public AlarmEventsResponse GetUpdatedAlarmEvents(UpdatedAlarmEventsParameter parameter, AlarmEventsFilter filter)
        {
            return AlarmEvents(filter, parameter.LastUpdate ?? "");
        }

        public List<ResultType> AcknowledgeAlarmEvents(List<string> ids)
        {
            if (!Authorized()) return null;
            return ids.Select(_Model.Acknowledge).ToList();
        }

        public List<string> GetAlarmEventTypes()
        {
            if (!Authorized()) return null;
            return _Model.GetAlarmEventTypes();
        }

        private AlarmEventsResponse AlarmEvents(AlarmEventsFilter filter, string lastUpdate)
        {
            if (!Authorized()) return null;
            string update = _Model.LastUpdate;
            return new AlarmEventsResponse
            {
                Status = new AlarmResponseStatusType { LastUpdate = update, MoreDataAvailable = false, NeedsRefresh = false },
                Alarms = _Model.GetAlarmEvents(filter.PriorityFrom, filter.PriorityTo, filter.Types, lastUpdate)
            };
        }

        private bool Authorized()
        {
            var request = (HttpRequestMessageProperty)OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name];
            var response = new HttpResponseMessageProperty();
            OperationContext.Current.OutgoingMessageProperties[HttpResponseMessageProperty.Name] = response;
            return _Authentication.Check(request.Headers[HttpRequestHeader.Authorization], response.Headers, status => response.StatusCode = status);
        }
    }
}
