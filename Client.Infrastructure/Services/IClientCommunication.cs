/*
 * Contract of a communication module: ConnectEx opens a connection and hands back a connect
 * reference through its out parameter, every data call takes that reference, and Disconnect or
 * CloseAllConnections end connections. Data comes back through out parameters, while the Int32
 * return carries the status. IClientRestCommunication and IClientSoapCommunication add no members;
 * they differ from the base only as types.
 */
using System;
using System.Collections.Generic;
using CommonTypes.DataExchange;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Communication with EWS servers. Every call returns the connection state: 0 on success,
    /// a negative code (see StatusCodes) on failure.
    /// </summary>
    public interface IClientCommunication
    {
        /// <summary>
        /// Returns a bool, the only member here that does not return a status code.
        /// </summary>
        bool IsSupportedOperation(string connectRef, string operation);

        Int32 GetAllConnectionReferences(out List<string> connectRefsList);

        Int32 GetConnectionServerInfo(string connectRef, out EwsServerInfo server);

        Int32 CloseAllConnections();

        Int32 ConnectEx(string address, out string connectRef);

        /// <summary>
        /// Each longer overload adds one settings object: credentials, then binding, then content
        /// tolerance.
        /// </summary>
        Int32 ConnectEx(string address, EwsSecurity security, out string connectRef);

        Int32 ConnectEx(string address, EwsSecurity security, EwsBindingConfig config, out string connectRef);

        Int32 ConnectEx(string address, EwsSecurity security, EwsBindingConfig config, EwsContentTolerance tolerance, out string connectRef);

        Int32 Disconnect(string connectRef);

        Int32 GetWebServiceInformation(string connectRef, out EwsServerInfo info);

        /// <summary>
        /// Errors come back in errorList as ErrorResultType entries, next to the containers found.
        /// </summary>
        Int32 GetContainerItems(string connectRef, List<string> containerIds, out List<ContainerItemType> containerList, out List<ErrorResultType> errorList);

        Int32 GetItems(string connectRef, List<string> itemIds, out ArrayOfItemType itemList, out List<ErrorResultType> errorList);

        Int32 GetValues(string connectRef, List<string> valueItemIds, out List<ValueTypeStateful> values, out List<ErrorResultType> errorList);

        /// <summary>
        /// Takes a list despite the singular name, as AcknowledgeAlarmEvent below does.
        /// </summary>
        Int32 SetValue(string connectRef, List<ValueTypeStateless> writeItemList, out List<ResultType> resultList);

        Int32 GetHistory(string connectRef, HistoryParameter param, HistoryFilter filter, out HistoryResponseStatusType statusResp, out HistoryRecordsType history);

        Int32 GetAlarmEvents(string connectRef, AlarmEventsParameter param, AlarmEventsFilter filter, out AlarmResponseStatusType statusResp, out List<AlarmEventsType> alarmList);

        Int32 GetUpdatedAlarmEvents(string connectRef, UpdatedAlarmEventsParameter param, AlarmEventsFilter filter, out AlarmResponseStatusType statusResp, out List<AlarmEventsType> alarmList);

        Int32 AcknowledgeAlarmEvent(string connectRef, List<string> alarmItemIds, out List<ResultType> resultList);

        Int32 GetAlarmEventTypes(string connectRef, out List<String> types);
    }

    /// <summary>Communication with EWS servers over REST.</summary>
    public interface IClientRestCommunication : IClientCommunication
    {
    }

    /// <summary>Communication with EWS servers over SOAP.</summary>
    public interface IClientSoapCommunication : IClientCommunication
    {
    }
}
