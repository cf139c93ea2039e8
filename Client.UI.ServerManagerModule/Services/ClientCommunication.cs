/*
 * Routes every client operation to one of two back ends, a SOAP and a REST implementation, by
 * remembering which protocol each connection reference was opened with. The connect overloads add
 * to the reference-to-protocol map only after a Good status with a non-empty reference. Disconnect
 * removes an entry only after a Good status, and CloseAllConnections empties the map. Every
 * per-connection call looks the reference up through ConnectionProtocol and switches on the
 * answer. A reference missing from the map falls into the switch's default branch, which logs and
 * returns WrongProtocol (or false) with all outputs left null; Good means success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using CommonTypes.DataExchange;
using Client.Infrastructure.Services;
using Microsoft.Practices.Prism.Logging;
using Client.Infrastructure.Constants;


namespace Client.UI.ServerManagerModule.Services
{
    /// <summary>
    /// The shared creation policy gives all importers one instance, so the protocol map below is
    /// common to every caller of this export.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IClientCommunication))]
    public class ClientCommunication : IClientCommunication
    {
        #region Private Members

        //Services Client Commnication Interface
        private readonly ILoggerFacade _Logger;

        /// <summary>
        /// Back end for connections opened over SOAP. The address-only connect overloads also try
        /// it first.
        /// </summary>
        private readonly IClientSoapCommunication _SoapServices;

        /// <summary>
        /// Back end for REST connections. In the address-only connect overloads it is the fallback
        /// when SOAP does not return Good.
        /// </summary>
        private readonly IClientRestCommunication _RestServices;

        /// <summary>
        /// Maps each open connection reference to the protocol it was opened with. Keys are unique,
        /// so a successful connect that returns a reference already present makes Dictionary.Add
        /// throw.
        /// </summary>
        private Dictionary<string, ProtocolType> _ConnectionProtocols;

        #endregion

        #region DI Constructor

        /// <summary>
        /// The map starts empty, so no reference is routable until one of the connect overloads
        /// succeeds.
        /// </summary>
        [ImportingConstructor]
        public ClientCommunication(ILoggerFacade logger, 
                                   IClientSoapCommunication soapServices,
                                   IClientRestCommunication restServices)
        {
            _SoapServices = soapServices;
            _RestServices = restServices;
            _Logger = logger;

            _Logger.Log("ServerInstanceModule -  Client communication initialized", Category.Info, Priority.Medium);

            _ConnectionProtocols = new Dictionary<string, ProtocolType>();
        }

        #endregion

        #region Public

        /// <summary>
        /// Asks the back end that owns the connection whether it supports the named operation.
        /// Unlike the status-returning methods, an unknown or null reference yields false, so false
        /// covers both an unsupported operation and an unrouted reference.
        /// </summary>
        public bool IsSupportedOperation(string connectRef, string operation)
        {
            _Logger.Log(String.Format("ClientCommunication - IsSupportedOperation: {0},{1}",connectRef, operation), Category.Info, Priority.Medium);
            bool value = false;

            // A null from ConnectionProtocol matches neither case and lands in default.
            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    value = _SoapServices.IsSupportedOperation(connectRef, operation);
                    break;
                case ProtocolType.REST:
                    value = _RestServices.IsSupportedOperation(connectRef, operation);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    value = false;
                    break;
            }

            return value;
        }

        #region Connect Functions

        /// <summary>
        /// Collects references from both back ends, SOAP first, without consulting the map. The
        /// status returned is the first non-Good one: REST's code replaces opRes only while SOAP's
        /// is Good. For example, SOAP Good with ["a"] and REST failing gives the list ["a"] and
        /// REST's failure code. A side that fails or returns null adds nothing.
        /// </summary>
        public Int32 GetAllConnectionReferences(out List<string> connectRefsList)
        {
            _Logger.Log("ClientCommunication - GetAllConnectionReferences", Category.Info, Priority.Medium);

            Int32 opRes = (int)StatusCodes.Good;
            List<string> list = new List<string>();

            if (_SoapServices != null)
            {
                // get list just for services supporting the operation
                List<string> soapRefs = null;
                opRes = _SoapServices.GetAllConnectionReferences(out soapRefs);

                if (opRes == (int)StatusCodes.Good && soapRefs != null)
                    list.AddRange(soapRefs);
            }

            if (_SoapServices != null)
            {
                // get list just for services supporting the operation
                List<string> restRefs = null;
                Int32 restRes = _RestServices.GetAllConnectionReferences(out restRefs);

                if (restRes == (int)StatusCodes.Good && restRefs != null)
                    list.AddRange(restRefs);
                if (opRes == (int)StatusCodes.Good)
                    opRes = restRes;
            }

            // The list is always assigned; it may be empty but is never null.
            connectRefsList = list;

            return opRes;
        }

        /// <summary>
        /// Fetches the server description from the back end that owns the connection. server is
        /// null whenever the reference is not in the map.
        /// </summary>
        public Int32 GetConnectionServerInfo(string connectRef, out EwsServerInfo server)
        {
            _Logger.Log(String.Format("ClientCommunication - GetConnectionServerInfo: {0}",connectRef), Category.Info, Priority.Medium);

            Int32 opRes = (int)StatusCodes.Good;
            EwsServerInfo serverInfo = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetConnectionServerInfo(connectRef, out serverInfo);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetConnectionServerInfo(connectRef, out serverInfo);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            server = serverInfo;

            return opRes;
        }

        /// <summary>
        /// Closes on SOAP and then on REST, returning the first non-Good status by the same rule as
        /// GetAllConnectionReferences. The map is emptied whatever the back ends report, so
        /// afterwards every reference gets WrongProtocol even if a close failed.
        /// </summary>
        public Int32 CloseAllConnections()
        {
            _Logger.Log("ClientCommunication - CloseAllConnections", Category.Info, Priority.Medium);
            Int32 opRes = (int)StatusCodes.Good;

            if (_SoapServices != null)
            {
                opRes = _SoapServices.CloseAllConnections();
            }

            if (_SoapServices != null)
            {
                Int32 restRes = _RestServices.CloseAllConnections();
                if (opRes == (int)StatusCodes.Good)
                    opRes = restRes;
            }

            // Clear SOAP and REST connections
            _ConnectionProtocols.Clear();

            return opRes;
        }

        /// <summary>
        /// Opens a connection when the protocol is not known. SOAP is tried first, and on any
        /// non-Good status REST is tried with the same address and the protocol is noted as REST.
        /// Example: SOAP fails and REST returns Good with reference "r1", so "r1" is mapped to REST
        /// and later calls on it go to the REST back end. If REST also fails, its status is
        /// returned and nothing is recorded.
        /// </summary>
        public Int32 ConnectEx(string address, out string connectRef)
        {
            _Logger.Log(String.Format("ClientCommunication - ConnectEx3: {0}",address), Category.Info, Priority.Medium);
            Int32 opRes = (int)StatusCodes.Good;
            string cRef = null;
            // SOAP is the starting value, so a first-try success is recorded as SOAP without
            // another assignment.
            ProtocolType protocol = ProtocolType.SOAP;

            // Connect with both SOAP and REST services,
            // (only one should succeed)
            if (_SoapServices != null)
            {
                opRes = _SoapServices.ConnectEx(address, out cRef);

                if (opRes != (int)StatusCodes.Good)
                {
                    // Try REST
                    opRes = _RestServices.ConnectEx(address, out cRef);
                    protocol = ProtocolType.REST;
                }
            }

            // connectRef is assigned from the local because C# requires every out parameter to be
            // set before return. Without a SOAP service, cRef stays null and the initial Good
            // status is returned with nothing recorded.
            connectRef = cRef;

            // If connect was successful, then save the type of
            // communication protocol made
            if (opRes == (int)StatusCodes.Good && !String.IsNullOrEmpty(connectRef))
            {
                // The check before this Add keeps failed or empty references out of the map, so
                // they stay unroutable.
                _ConnectionProtocols.Add(connectRef, protocol);
            }

            return opRes;
        }

        /// <summary>
        /// Uses the same SOAP-then-REST fallback as the address-only overload, passing the security
        /// settings to both attempts.
        /// </summary>
        public Int32 ConnectEx(string address, EwsSecurity security, out string connectRef)
        {
            _Logger.Log(String.Format("ClientCommunication - ConnectEx2: {0}",address), Category.Info, Priority.Medium);
            Int32 opRes = (int)StatusCodes.Good;
            string cRef = null;
            ProtocolType protocol = ProtocolType.SOAP;

            // Connect with both SOAP and REST services,
            // (only one should succeed)
            if (_SoapServices != null)
            {
                opRes = _SoapServices.ConnectEx(address, security, out cRef);

                if (opRes != (int)StatusCodes.Good)
                {
                    // Try REST
                    opRes = _RestServices.ConnectEx(address, security, out cRef);
                    protocol = ProtocolType.REST;
                }
            }

            connectRef = cRef;

            // If connect was successful, then save the type of
            // communication protocol made
            if (opRes == (int)StatusCodes.Good && !String.IsNullOrEmpty(connectRef))
            {
                // Records whichever protocol produced the Good result, so later calls reach the
                // back end that issued this reference.
                _ConnectionProtocols.Add(connectRef, protocol);
            }

            return opRes;
        }

        /// <summary>
        /// With a binding config the protocol is known in advance. Only the back end named by
        /// config.Protocol is tried, with no fallback, and a value other than SOAP or REST gives
        /// WrongProtocol. config must be non-null, because config.Protocol is read before any call.
        /// </summary>
        public Int32 ConnectEx(string address, EwsSecurity security, EwsBindingConfig config, out string connectRef)
        {
            _Logger.Log(String.Format("ClientCommunication - ConnectEx1: {0}",address), Category.Info, Priority.Medium);
            Int32 opRes = (int)StatusCodes.Good;
            string cRef = null;

            switch (config.Protocol)
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.ConnectEx(address, security, config, out cRef);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.ConnectEx(address, security, config, out cRef);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}",address), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            connectRef = cRef;

            // If connect was successful, then save the type of
            // communication protocol made
            if (opRes == (int)StatusCodes.Good && !String.IsNullOrEmpty(connectRef))
            {
                // The protocol stored is the one requested in config, not one detected from the
                // server.
                _ConnectionProtocols.Add(connectRef, config.Protocol);
            }

            return opRes;
        }

        /// <summary>
        /// Works like the config overload and also passes content tolerance settings. The choice of
        /// back end and the recording rule are the same.
        /// </summary>
        public Int32 ConnectEx(string address, EwsSecurity security, EwsBindingConfig config,
                               EwsContentTolerance tolerance, out string connectRef)
        {
            _Logger.Log(String.Format("ClientCommunication - ConnectEx0: {0}",address), Category.Info, Priority.Medium);
            Int32 opRes = (int)StatusCodes.Good;
            string cRef = null;

            switch (config.Protocol)
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.ConnectEx(address, security, config, tolerance, out cRef);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.ConnectEx(address, security, config, tolerance, out cRef);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}",address), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            connectRef = cRef;

            // If connect was successful, then save the type of
            // communication protocol made
            if (opRes == (int)StatusCodes.Good && !String.IsNullOrEmpty(connectRef))
            {
                _ConnectionProtocols.Add(connectRef, config.Protocol);
            }

            return opRes;
        }

        /// <summary>
        /// Disconnects through the back end that owns the connection. The map entry is removed only
        /// on Good, so a connection whose disconnect failed stays routable and can be retried. An
        /// unmapped reference returns WrongProtocol and leaves the map unchanged.
        /// </summary>
        public Int32 Disconnect(string connectRef)
        {
            _Logger.Log(String.Format("ClientCommunication - Disconnect: {0}",connectRef), Category.Info, Priority.Medium);

            Int32 opRes = (int)StatusCodes.Good;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.Disconnect(connectRef);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.Disconnect(connectRef);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}",connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            if (opRes == (int)StatusCodes.Good && !String.IsNullOrEmpty(connectRef))
            {
                _ConnectionProtocols.Remove(connectRef);
            }

            return opRes;
        }

        /// <summary>
        /// Returns the back end's web service description for the connection; info is null on
        /// WrongProtocol. Unlike its neighbours it writes no entry log line, only the
        /// wrong-protocol one.
        /// </summary>
        public Int32 GetWebServiceInformation(string connectRef, out EwsServerInfo info)
        {
            Int32 opRes = (int)StatusCodes.Good;
            EwsServerInfo serverInfo = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetWebServiceInformation(connectRef, out serverInfo);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetWebServiceInformation(connectRef, out serverInfo);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            info = serverInfo;

            return opRes;
        }

        #endregion

        #region Data Exchange

        /// <summary>
        /// Passes the container ids to the owning back end and hands back the same item and error
        /// list objects it returns. Both stay null when the reference is not mapped.
        /// </summary>
        public Int32 GetContainerItems(string connectRef, List<string> containerIds, out List<ContainerItemType> containerList, out List<ErrorResultType> errorList)
        {
            Int32 opRes = (int)StatusCodes.Good;
            List<ContainerItemType> items = null;
            List<ErrorResultType> errors = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetContainerItems(connectRef, containerIds, out items, out errors);
                    break;
                case ProtocolType.REST:
                   opRes = _RestServices.GetContainerItems(connectRef, containerIds, out items, out errors);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}",connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            containerList = items;
            errorList = errors;

            return opRes;
        }

        /// <summary>
        /// Uses the same dispatch for item ids. The results come back as an ArrayOfItemType plus an
        /// error list, and both are null on WrongProtocol.
        /// </summary>
        public Int32 GetItems(string connectRef, List<string> itemIds, out ArrayOfItemType itemList, out List<ErrorResultType> errorList)
        {
            Int32 opRes = (int)StatusCodes.Good;
            ArrayOfItemType items = null;
            List<ErrorResultType> errors = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetItems(connectRef, itemIds, out items, out errors);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetItems(connectRef, itemIds, out items, out errors);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}",connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            itemList = items;
            errorList = errors;

            return opRes;
        }

        /// <summary>
        /// Reads values as ValueTypeStateful entries for the given ids from the owning back end,
        /// passing its error list through. Callers should check the returned status before trusting
        /// either list, since both are null for an unmapped reference.
        /// </summary>
        public Int32 GetValues(string connectRef, List<string> valueItemIds, out List<ValueTypeStateful> values, out List<ErrorResultType> errorList)
        {
            Int32 opRes = (int)StatusCodes.Good;
            List<ValueTypeStateful> vals = null;
            List<ErrorResultType> errors = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetValues(connectRef, valueItemIds, out vals, out errors);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetValues(connectRef, valueItemIds, out vals, out errors);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}",connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            values = vals;
            errorList = errors;

            return opRes;
        }

        /// <summary>
        /// Writes the given stateless values through the owning back end and passes its result list
        /// back. resultList is null when the reference is not mapped.
        /// </summary>
        public Int32 SetValue(string connectRef, List<ValueTypeStateless> writeItemList, out List<ResultType> resultList)
        {
            Int32 opRes = (int)StatusCodes.Good;
            List<ResultType> results = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.SetValue(connectRef, writeItemList, out results);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.SetValue(connectRef, writeItemList, out results);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}",connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            resultList = results;

            return opRes;
        }

        /// <summary>
        /// Forwards the history parameters and filter. The back end's response status and records
        /// come back through separate outs, both null on WrongProtocol, so the Int32 status should
        /// be checked before either is used.
        /// </summary>
        public Int32 GetHistory(string connectRef, HistoryParameter param, HistoryFilter filter, out HistoryResponseStatusType statusResp, out HistoryRecordsType history)
        {
            Int32 opRes = (int)StatusCodes.Good;
            HistoryResponseStatusType respStatus = null;
            HistoryRecordsType records = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetHistory(connectRef, param, filter, out respStatus, out records);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetHistory(connectRef, param, filter, out respStatus, out records);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            statusResp = respStatus;
            history = records;

            return opRes;
        }

        /// <summary>
        /// Forwards the alarm query parameters and filter to the owning back end. The response
        /// status and the alarm list are both null when the reference has no recorded protocol.
        /// </summary>
        public Int32 GetAlarmEvents(string connectRef, AlarmEventsParameter param, AlarmEventsFilter filter, out AlarmResponseStatusType statusResp, out List<AlarmEventsType> alarmList)
        {
            Int32 opRes = (int)StatusCodes.Good;
            AlarmResponseStatusType respStatus = null;
            List<AlarmEventsType> alarms = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetAlarmEvents(connectRef, param, filter, out respStatus, out alarms);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetAlarmEvents(connectRef, param, filter, out respStatus, out alarms);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            statusResp = respStatus;
            alarmList = alarms;

            return opRes;
        }

        /// <summary>
        /// Same routing as GetAlarmEvents, but takes UpdatedAlarmEventsParameter and calls the back
        /// end's updated-events operation. The output types and null-on-WrongProtocol behavior
        /// match GetAlarmEvents.
        /// </summary>
        public Int32 GetUpdatedAlarmEvents(string connectRef, UpdatedAlarmEventsParameter param, AlarmEventsFilter filter, out AlarmResponseStatusType statusResp, out List<AlarmEventsType> alarmList)
        {
            Int32 opRes = (int)StatusCodes.Good;
            AlarmResponseStatusType respStatus = null;
            List<AlarmEventsType> alarms = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetUpdatedAlarmEvents(connectRef, param, filter, out respStatus, out alarms);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetUpdatedAlarmEvents(connectRef, param, filter, out respStatus, out alarms);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            statusResp = respStatus;
            alarmList = alarms;

            return opRes;
        }

        /// <summary>
        /// Sends the alarm ids to acknowledge through the owning back end and returns its result
        /// list. With an unmapped reference nothing is sent and resultList is null.
        /// </summary>
        public Int32 AcknowledgeAlarmEvent(string connectRef, List<string> alarmItemIds, out List<ResultType> resultList)
        {
            Int32 opRes = (int)StatusCodes.Good;
            List<ResultType> results = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.AcknowledgeAlarmEvent(connectRef, alarmItemIds, out results);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.AcknowledgeAlarmEvent(connectRef, alarmItemIds, out results);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            resultList = results;

            return opRes;
        }

        /// <summary>
        /// Lists the alarm event type names the connection's back end reports. types is null
        /// whenever WrongProtocol is returned.
        /// </summary>
        public Int32 GetAlarmEventTypes(string connectRef, out List<String> types)
        {
            Int32 opRes = (int)StatusCodes.Good;
            List<String> results = null;

            switch (ConnectionProtocol(connectRef))
            {
                case ProtocolType.SOAP:
                    opRes = _SoapServices.GetAlarmEventTypes(connectRef, out results);
                    break;
                case ProtocolType.REST:
                    opRes = _RestServices.GetAlarmEventTypes(connectRef, out results);
                    break;
                default:
                    _Logger.Log(String.Format("ClientCommunication - Wrong communication protocol: {0}", connectRef), Category.Info, Priority.Medium);
                    opRes = (int)StatusCodes.WrongProtocol;
                    break;
            }

            types = results;

            return opRes;
        }

        #endregion Data Access

        #endregion

        #region Private

        /// <summary>The protocol of a connection; none for a reference that is not connected, which the callers answer as a wrong protocol</summary>
        private ProtocolType? ConnectionProtocol(string connectRef)
        {
            ProtocolType protocol;
            // The null test comes first because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key. This way a null reference is treated like any
            // unmapped one.
            if (connectRef == null || !_ConnectionProtocols.TryGetValue(connectRef, out protocol))
            {
                return null;
            }

            return protocol;
        }

        #endregion

     }
}
