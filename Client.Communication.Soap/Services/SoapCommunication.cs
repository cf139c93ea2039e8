/*
 * Keeps a set of open SOAP connections to data exchange servers and runs the exchange operations
 * over them. A connect builds a custom binding from the binding settings and opens a channel. The
 * connection is registered under a new GUID reference only after the server has returned valid web
 * service information, and every other method looks the connection up by that reference. Each
 * operation goes through Call, which turns any exception into a logged null. The public methods
 * map that null to a CommunicationError state and fill their out values with empty objects instead
 * of null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Text;

using Microsoft.Practices.Prism.Logging;

using CommonFunctions.Validation;

using CommonTypes.DataExchange;
using Client.Infrastructure.Services;
using Client.Infrastructure.Constants;


namespace Client.Communication.Soap.Services
{
    /// <summary>
    /// Implementation of the interface to the DA client SOAP communication
    /// </summary>
    /// <remarks>
    /// Like the REST communication, it keeps a number of communication sessions in parallel, each
    /// characterized by the URL of the server, the binding and the user data for authentication.
    /// </remarks>
    [Export(typeof(IClientSoapCommunication))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SoapCommunication : IClientSoapCommunication
    {
        #region Private Fields

        /// <summary>Prism logger</summary>
        readonly ILoggerFacade Logger;

        /// <summary>List of all existing connections, by connect reference</summary>
        private Dictionary<string, SoapConnection> _connectionList = new Dictionary<string, SoapConnection>();

        #endregion



        #region Public Constructors

        /// <summary>
        /// MEF builds this through the logger import. With the shared creation policy, every
        /// importer gets the same instance and so the same connection list.
        /// </summary>
        [ImportingConstructor]
        public SoapCommunication(ILoggerFacade logger)
        {
            Logger = logger;
        }

        #endregion



        #region Public Methods

        public bool IsSupportedOperation(string connectRef, string operation)
        {
            // Uses the server information stored at connect time, so no request is sent. An
            // unknown reference throws KeyNotFoundException from the dictionary indexer.
            return _connectionList[connectRef].Server.IsSupportedOperation(operation);
        }


        public int GetAllConnectionReferences(out List<string> connectRefsList)
        {
            // A copy of the keys, so the caller can keep it while connections are added or
            // removed.
            connectRefsList = new List<string>(_connectionList.Keys);
            return (int)StatusCodes.Good;
        }


        public int GetConnectionServerInfo(string connectRef, out EwsServerInfo server)
        {
            // Hands out the stored server object. An unknown reference throws
            // KeyNotFoundException.
            server = _connectionList[connectRef].Server;
            return (int)StatusCodes.Good;
        }


        public int CloseAllConnections()
        {
            int connectionState = (int)StatusCodes.Good;

            // Iterates over a copy of the keys because Disconnect removes entries, which would
            // break an enumeration of the live key collection.
            foreach (var key in new List<string>(_connectionList.Keys))
            {
                connectionState = this.Disconnect(key);
            }

            // The state of the last disconnect, or Good when there were no connections.
            return connectionState;
        }


        public int ConnectEx(string address, out string connectRef)
        {
            // Anonymous access: no user name or password is sent.
            EwsSecurity security = new EwsSecurity()
            {
                AuthenticationScheme = AuthenticationSchemes.Anonymous,
                Password = null,
                Username = null
            };

            return this.ConnectEx(address, security, out connectRef);
        }


        public int ConnectEx(string address, EwsSecurity security, out string connectRef)
        {
            // Default binding: SOAP 1.2 with cookies, a 512 KiB buffer pool, a 64 KiB buffer and
            // message size, and 10-second timeouts that CreateBinding turns into TimeSpans. A
            // response above 65536 bytes is beyond the receive limit.
            EwsBindingConfig config = new EwsBindingConfig
            {
                MessageVersion = MessageVersion.Soap12,
                Protocol = ProtocolType.SOAP,
                AllowCookies = true,
                AuthenticationScheme = security.AuthenticationScheme,
                MaxBufferPoolSize = 524288,
                MaxBufferSize = 65536,
                MaxReceivedMessageSize = 65536,
                OpenTimeout = 10,
                ReceiveTimeout = 10,
                SendTimeout = 10,
                CloseTimeout = 10
            };

            return this.ConnectEx(address, security, config, out connectRef);
        }


        public int ConnectEx(string address, EwsSecurity security, EwsBindingConfig config, out string connectRef)
        {
            // No content tolerance, so GetContainerItems takes a missing items element as an empty
            // one.
            return this.ConnectEx(address, security, config, null, out connectRef);
        }


        /// <summary>Create new communication connection to web service</summary>
        /// 
        /// <returns>
        /// Connection state: [-8] when the server refuses the credentials, [-9] when it refuses the
        /// message version (content type), [-4] without valid server information, [-1] on other failures
        /// </returns>
        public int ConnectEx(string address, EwsSecurity security, EwsBindingConfig config, EwsContentTolerance tolerance, out string connectRef)
        {
            // Stays null on every failure path, so only a registered connection hands out a
            // reference.
            connectRef = null;
            ChannelFactory<IDataExchange> cf = null;

            try
            {
                cf = new ChannelFactory<IDataExchange>(CreateBinding(address, security, config), new EndpointAddress(address));
                // Basic sends user name credentials and Digest a network credential. Any other
                // scheme sets no credentials.
                if (security.AuthenticationScheme == AuthenticationSchemes.Basic)
                {
                    cf.Credentials.UserName.UserName = security.Username;
                    cf.Credentials.UserName.Password = security.Password;
                }
                else if (security.AuthenticationScheme == AuthenticationSchemes.Digest)
                {
                    cf.Credentials.HttpDigest.ClientCredential = new NetworkCredential(security.Username, security.Password);
                }

                IDataExchange client = cf.CreateChannel();
                // This is the first use of the channel, so network, credential and content-type
                // failures surface here and go to the catch block.
                EwsServerInfo server = ReadServerInfo(client, address);
                if (server == null)
                {
                    // A server that answers without a major version is not kept, and its factory
                    // is aborted.
                    cf.Abort();
                    return (int)StatusCodes.NoValidServerInformation;
                }

                // A fresh GUID string for each connection, so connecting twice to the same address
                // gives two independent entries.
                connectRef = Guid.NewGuid().ToString();
                _connectionList.Add(connectRef, new SoapConnection
                {
                    ConnectReference = connectRef,
                    Server = server,
                    Security = security,
                    Binding = config,
                    Tolerance = tolerance,
                    Factory = cf,
                    Client = client
                });
            }
            catch (Exception cex)
            {
                Logger.Log(string.Format("ClientSoapComModule - Connecting error: {0}", cex.Message),
                     Category.Warn, Priority.High);
                if (cf != null)
                {
                    // Abort tears the factory down at once, without a close handshake.
                    // ConnectErrorState then picks the state from the exception chain.
                    cf.Abort();
                }
                return ConnectErrorState(cex);
            }

            return (int)StatusCodes.Good;
        }


        public int Disconnect(string connectRef)
        {
            SoapConnection conn;
            if (!_connectionList.TryGetValue(connectRef, out conn))
            {
                // A second Disconnect of the same reference ends here.
                return (int)StatusCodes.UnknownConnection;
            }

            // Removed before closing, so the reference is gone even when Close fails.
            _connectionList.Remove(connectRef);
            try
            {
                conn.Factory.Close();
            }
            catch (Exception cex)
            {
                Logger.Log(string.Format("ClientSoapComModule - Disconnect: {0}, {1}", cex.Message, connectRef),
                    Category.Warn, Priority.Medium);
                // A failing close is logged and followed by Abort, and the state is still Good.
                conn.Factory.Abort();
            }

            return (int)StatusCodes.Good;
        }


        public int GetWebServiceInformation(string connectRef, out EwsServerInfo info)
        {
            info = null;

            try
            {
                // Asks the server again, using the stored endpoint address, and does not replace
                // the stored Server entry. An unknown reference also lands in the catch block.
                info = ReadServerInfo(_connectionList[connectRef].Client, _connectionList[connectRef].Server.EndpointAddress);
            }
            catch (Exception cex)
            {
                Logger.Log(string.Format("ClientSoapComModule - Get web service information exception: {0}", cex.Message),
                    Category.Warn, Priority.High);
            }

            // 0 when valid information was read, and -1 when the server gave none or the request
            // failed.
            return info == null ? -1 : 0;
        }


        public int GetContainerItems(
            string connectRef,
            List<string> containerIds,
            out List<ContainerItemType> containerList,
            out List<ErrorResultType> errorList)
        {
            containerList = new List<ContainerItemType>();
            errorList = new List<ErrorResultType>();
            // Call returns null on any failure, including an unknown reference.
            ContainerItemsResponse response = Call(connectRef, "GetContainerItems", client => client.GetContainerItems(containerIds));
            if (response == null)
            {
                return (int)StatusCodes.CommunicationError;
            }

            // Null lists in the response are replaced by the empty ones created above.
            errorList = response.Errors ?? errorList;
            foreach (ContainerItemType container in response.Items ?? containerList)
            {
                // Without strict content processing a container without items is taken as an empty one
                if (container.Items == null)
                {
                    SoapConnection conn = _connectionList[connectRef];
                    if (conn.Tolerance != null && conn.Tolerance.StrictContentProcessing)
                    {
                        // In strict mode this is thrown outside Call, so it reaches the caller
                        // instead of becoming a CommunicationError.
                        throw new Exception(string.Format("Parameter does not conform " +
                            "to the specification\nElement: items in ContainerItemType {0}\n" +
                            "Content processing error: NULL value\n\nUse Parameter " +
                            "NO STRICT CONTENT PROCESSING", container.Id));
                    }
                    container.Items = new ContainerItemTypeItems();
                }

                ContainerItemTypeItems items = container.Items;
                // All four item lists are made non-null, so callers can enumerate the items of
                // every returned container without null checks.
                items.AlarmItems = items.AlarmItems ?? new List<AlarmItemType>();
                items.ContainerItems = items.ContainerItems ?? new List<ContainerItemSimpleType>();
                items.HistoryItems = items.HistoryItems ?? new List<HistoryItemType>();
                items.ValueItems = items.ValueItems ?? new List<ValueItemTypeBase>();
                containerList.Add(container);
            }

            return (int)StatusCodes.Good;
        }


        public int GetItems(string connectRef, List<string> itemIds, out ArrayOfItemType itemList, out List<ErrorResultType> errorList)
        {
            itemList = new ArrayOfItemType();
            errorList = new List<ErrorResultType>();
            ItemsResponse response = Call(connectRef, "GetItems", client => client.GetItems(itemIds));
            if (response == null)
            {
                return (int)StatusCodes.CommunicationError;
            }

            itemList = response.Items ?? itemList;
            errorList = response.Errors ?? errorList;
            return (int)StatusCodes.Good;
        }


        public int GetValues(string connectRef, List<string> valueItemIds, out List<ValueTypeStateful> values, out List<ErrorResultType> errorList)
        {
            values = new List<ValueTypeStateful>();
            errorList = new List<ErrorResultType>();
            ValuesResponse response = Call(connectRef, "GetValues", client => client.GetValues(valueItemIds));
            if (response == null)
            {
                return (int)StatusCodes.CommunicationError;
            }

            values = response.Values ?? values;
            errorList = response.Errors ?? errorList;
            return (int)StatusCodes.Good;
        }


        public int SetValue(string connectRef, List<ValueTypeStateless> writeItemList, out List<ResultType> resultList)
        {
            // Only a null result counts as a failed call. An empty list is Good.
            resultList = Call(connectRef, "SetValues", client => client.SetValues(writeItemList));
            if (resultList == null)
            {
                resultList = new List<ResultType>();
                return (int)StatusCodes.CommunicationError;
            }

            return (int)StatusCodes.Good;
        }


        public int GetHistory(
            string connectRef,
            HistoryParameter param,
            HistoryFilter filter,
            out HistoryResponseStatusType statusResp,
            out HistoryRecordsType history)
        {
            statusResp = new HistoryResponseStatusType();
            history = new HistoryRecordsType();

            // Both timestamps or none of them: otherwise return with connection state [-3]
            if (Validation.ValidateDate(filter.TimeFrom) && Validation.ValidateDate(filter.TimeTo))
            {
                // Both timestamps set: the filter is marked to send both. This changes the
                // caller's filter object.
                filter.TimeFromSpecified = true;
                filter.TimeToSpecified = true;
            }
            else if (!Validation.ValidateDate(filter.TimeFrom) && !Validation.ValidateDate(filter.TimeTo))
            {
                filter.TimeFromSpecified = false;
                filter.TimeToSpecified = false;
            }
            else
            {
                // For example, TimeFrom set and TimeTo left at DateTime.MinValue ends here with
                // InvalidParameter, before any request.
                return (int)StatusCodes.InvalidParameter;
            }

            // At least one of Id and MoreDataRef must be set.
            if (param.Id == null && param.MoreDataRef == null)
            {
                return (int)StatusCodes.InvalidParameter;
            }

            HistoryResponse response = Call(connectRef, "GetHistory", client => client.GetHistory(param, filter));
            // A response without status or records counts as a communication error, like a failed
            // call.
            if (response == null || response.Status == null || response.Records == null)
            {
                return (int)StatusCodes.CommunicationError;
            }

            statusResp = response.Status;
            history = response.Records;
            // A null record list becomes an empty one.
            history.List = history.List ?? new List<HistoryRecordType>();
            return (int)StatusCodes.Good;
        }


        public int GetAlarmEvents(
            string connectRef,
            AlarmEventsParameter param,
            AlarmEventsFilter filter,
            out AlarmResponseStatusType statusResp,
            out List<AlarmEventsType> alarmList)
        {
            // A null filter is replaced by the one from AllAlarmEvents.
            AlarmEventsResponse response = Call(connectRef, "GetAlarmEvents", client => client.GetAlarmEvents(param, filter ?? AllAlarmEvents()));
            return AlarmEventsState(response, out statusResp, out alarmList);
        }


        public int GetUpdatedAlarmEvents(
            string connectRef,
            UpdatedAlarmEventsParameter param,
            AlarmEventsFilter filter,
            out AlarmResponseStatusType statusResp,
            out List<AlarmEventsType> alarmList)
        {
            AlarmEventsResponse response = Call(connectRef, "GetUpdatedAlarmEvents", client => client.GetUpdatedAlarmEvents(param, filter ?? AllAlarmEvents()));
            return AlarmEventsState(response, out statusResp, out alarmList);
        }


        public int AcknowledgeAlarmEvent(string connectRef, List<string> alarmItemIds, out List<ResultType> resultList)
        {
            resultList = Call(connectRef, "AcknowledgeAlarmEvents", client => client.AcknowledgeAlarmEvents(alarmItemIds));
            // Unlike SetValue, an empty result list is also a CommunicationError. A non-null empty
            // list is handed back as it is.
            if (resultList == null || resultList.Count == 0)
            {
                resultList = resultList ?? new List<ResultType>();
                return (int)StatusCodes.CommunicationError;
            }

            return (int)StatusCodes.Good;
        }


        public int GetAlarmEventTypes(string connectRef, out List<string> types)
        {
            types = Call(connectRef, "GetAlarmEventTypes", client => client.GetAlarmEventTypes());
            if (types == null)
            {
                types = new List<string>();
                return (int)StatusCodes.CommunicationError;
            }

            return (int)StatusCodes.Good;
        }

        #endregion



        #region Private Methods

        /// <summary>Custom binding after the binding configuration: message version, transport and timeouts</summary>
        private static Binding CreateBinding(string address, EwsSecurity security, EwsBindingConfig config)
        {
            // An https address, in any letter case, gets the HTTPS element. It derives from the
            // HTTP element, so the settings below apply to both. A null address throws here, which
            // ConnectEx's catch maps to CommunicationError.
            HttpTransportBindingElement transport = address.StartsWith("https", StringComparison.OrdinalIgnoreCase)
                ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
            transport.AllowCookies = config.AllowCookies;
            // The scheme comes from the security settings, not from config.AuthenticationScheme.
            transport.AuthenticationScheme = security.AuthenticationScheme;
            transport.MaxBufferPoolSize = config.MaxBufferPoolSize;
            transport.MaxBufferSize = config.MaxBufferSize;
            transport.MaxReceivedMessageSize = config.MaxReceivedMessageSize;

            // Text encoding in UTF-8 with the configured message version, stacked over the
            // transport. A custom binding needs the transport as its last element.
            CustomBinding binding = new CustomBinding(new TextMessageEncodingBindingElement(config.MessageVersion, Encoding.UTF8), transport);
            // The config timeouts are in seconds: 10 becomes 00:00:10.
            binding.OpenTimeout = TimeSpan.FromSeconds(config.OpenTimeout);
            binding.ReceiveTimeout = TimeSpan.FromSeconds(config.ReceiveTimeout);
            binding.SendTimeout = TimeSpan.FromSeconds(config.SendTimeout);
            binding.CloseTimeout = TimeSpan.FromSeconds(config.CloseTimeout);
            return binding;
        }

        /// <summary>Server information, or null when the server gives no valid one</summary>
        private static EwsServerInfo ReadServerInfo(IDataExchange client, string address)
        {
            // Exceptions from the request are not caught here. ConnectEx and
            // GetWebServiceInformation handle them.
            WebServiceInformationType serverInfo = client.GetWebServiceInformation();
            if (serverInfo == null || string.IsNullOrEmpty(serverInfo.MajorVersion))
            {
                return null;
            }

            EwsServerInfo server = new EwsServerInfo
            {
                EndpointAddress = address,
                MajorVersion = serverInfo.MajorVersion,
                MinorVersion = serverInfo.MinorVersion,
                TargetNamespace = serverInfo.UsedNamespace
            };
            // A missing operation list becomes an empty one, so the server object always gets a
            // list.
            server.SetSupportedOperations(serverInfo.SupportedOperations ?? new List<string>());
            return server;
        }

        /// <summary>Connection state of a failed connect: the HTTP status tells refused credentials and message versions apart</summary>
        private static int ConnectErrorState(Exception error)
        {
            // Walks from the outer exception through its inner exceptions and returns at the first
            // match. For example, a CommunicationException wrapping a WebException with an HTTP
            // 401 response gives AuthenticationFailed.
            for (Exception ex = error; ex != null; ex = ex.InnerException)
            {
                HttpWebResponse response = ex is WebException ? ((WebException)ex).Response as HttpWebResponse : null;
                // A message security exception or an HTTP 401 response counts as refused
                // credentials.
                if (ex is MessageSecurityException || (response != null && response.StatusCode == HttpStatusCode.Unauthorized))
                {
                    return (int)StatusCodes.AuthenticationFailed;
                }
                // HTTP 415 means the server refuses the content type of the message version.
                if (response != null && response.StatusCode == HttpStatusCode.UnsupportedMediaType)
                {
                    return (int)StatusCodes.UnsupportedContentType;
                }
            }

            // Any other failure, including one without an HTTP response.
            return (int)StatusCodes.CommunicationError;
        }

        /// <summary>Calls the server of the connection; logs a failure and returns null</summary>
        private T Call<T>(string connectRef, string operation, Func<IDataExchange, T> request) where T : class
        {
            try
            {
                // The dictionary lookup is inside the try, so an unknown reference is logged and
                // returns null like a failed request. The class constraint lets null stand for
                // failure.
                return request(_connectionList[connectRef].Client);
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("ClientSoapComModule - {0} error: {1}, {2}", operation, ex.Message, connectRef),
                    Category.Warn, Priority.High);
                return null;
            }
        }

        private static AlarmEventsFilter AllAlarmEvents()
        {
            // Priorities 0 to 1000 and an empty type list, built anew on each call.
            return new AlarmEventsFilter { PriorityFrom = 0, PriorityTo = 1000, Types = new List<string>() };
        }

        private static int AlarmEventsState(AlarmEventsResponse response, out AlarmResponseStatusType statusResp, out List<AlarmEventsType> alarmList)
        {
            statusResp = new AlarmResponseStatusType();
            alarmList = new List<AlarmEventsType>();
            // A response without status is a CommunicationError. In both outcomes the out values
            // are objects, not null.
            if (response == null || response.Status == null)
            {
                return (int)StatusCodes.CommunicationError;
            }

            statusResp = response.Status;
            alarmList = response.Alarms ?? alarmList;
            return (int)StatusCodes.Good;
        }

        #endregion
    }
}
