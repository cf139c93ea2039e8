/*
 * Declares the WCF service contract of the EWS DataExchange SOAP service together with the
 * response shapes its operations return; a ChannelFactory of IDataExchange, as held by
 * SoapConnection, turns it into a callable client. The contract Name and Namespace and the
 * operation names make up the SOAP actions and message element names, so changing any of them
 * changes what goes on the wire.
 */
using System.Collections.Generic;
using System.ServiceModel;
using CommonTypes.DataExchange;

namespace Client.Communication.Soap.Services
{
    /// <summary>
    /// The operations of the EWS DataExchange SOAP service
    /// </summary>
    [ServiceContract(Name = "DataExchange", Namespace = DataExchangeNamespace.Value)]
    public interface IDataExchange
    {
        [OperationContract]
        WebServiceInformationType GetWebServiceInformation();

        [OperationContract]
        ContainerItemsResponse GetContainerItems(List<string> ids);

        [OperationContract]
        ItemsResponse GetItems(List<string> ids);

        [OperationContract]
        ValuesResponse GetValues(List<string> ids);

        [OperationContract]
        List<ResultType> SetValues(List<ValueTypeStateless> values);

        /// <summary>
        /// The status holds MoreDataAvailable and MoreDataRef, and HistoryParameter has a
        /// MoreDataRef of its own to send with a request.
        /// </summary>
        [OperationContract]
        HistoryResponse GetHistory(HistoryParameter parameter, HistoryFilter filter);

        [OperationContract]
        AlarmEventsResponse GetAlarmEvents(AlarmEventsParameter parameter, AlarmEventsFilter filter);

        [OperationContract]
        AlarmEventsResponse GetUpdatedAlarmEvents(UpdatedAlarmEventsParameter parameter, AlarmEventsFilter filter);

        [OperationContract]
        List<ResultType> AcknowledgeAlarmEvents(List<string> ids);

        [OperationContract]
        List<string> GetAlarmEventTypes();
    }

    public static class DataExchangeNamespace
    {
        /// <summary>
        /// A const because attribute arguments must be compile-time constants; it is the XML
        /// namespace given to the contract above.
        /// </summary>
        public const string Value = "http://www.schneider-electric.com/common/dataexchange/2011/05";
    }

    public class WebServiceInformationType
    {
        public string MajorVersion { get; set; }
        public string MinorVersion { get; set; }
        public string UsedNamespace { get; set; }
        /// <summary>
        /// The same shape that EwsServerInfo.SetSupportedOperations takes; that method copies the
        /// list.
        /// </summary>
        public List<string> SupportedOperations { get; set; }
    }

    public class ContainerItemsResponse
    {
        public List<ContainerItemType> Items { get; set; }
        public List<ErrorResultType> Errors { get; set; }
    }

    public class ItemsResponse
    {
        public ArrayOfItemType Items { get; set; }
        public List<ErrorResultType> Errors { get; set; }
    }

    public class ValuesResponse
    {
        public List<ValueTypeStateful> Values { get; set; }
        public List<ErrorResultType> Errors { get; set; }
    }

    public class HistoryResponse
    {
        public HistoryResponseStatusType Status { get; set; }
        public HistoryRecordsType Records { get; set; }
    }

    public class AlarmEventsResponse
    {
        public AlarmResponseStatusType Status { get; set; }
        public List<AlarmEventsType> Alarms { get; set; }
    }
}
