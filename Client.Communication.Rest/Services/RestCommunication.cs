using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;

using Microsoft.Practices.Prism.Logging;

using CommonFunctions.Validation;

using CommonTypes.DataExchange;
using Client.Infrastructure.Services;
using Client.Infrastructure.Constants;


namespace Client.Communication.Rest.Services
{
    /// <summary>
    /// Implementation of the interface to the DA client REST communication
    /// </summary>
    /// <remarks>
    /// The implementation does not use a static class for the communication interface great the
    /// opportunity to use a number of so-called communication sessions parallel. The communication
    /// session is characterized by the URL of the server and user data for authentication. 
    /// </remarks>
    [Export(typeof(IClientRestCommunication))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RestCommunication : IClientRestCommunication
    {
        #region Private Fields

        /// <summary>Prism logger</summary>
        /// 
        /// <remarks>
        /// The logger is set via constructor injection. This way the implementation is independent
        /// from a concrete Prism implementation.
        /// </remarks>
        readonly ILoggerFacade Logger;

        /// <summary>List of all existing connections</summary>
        /// 
        /// <remarks>
        /// This list of active connections store a repository of all EWS connections, which are
        /// currently open simultaneously. The list is organized as a dictionary. The key for
        /// is the connect reference which is returned by a call of the Connect method.
        /// </remarks>
        private Dictionary<string, RestConnection> _connectionList = new Dictionary<string, RestConnection>();

        #endregion



        #region Public Constructors

        /// <summary>Constructor</summary>
        /// 
        /// <param name="logger">Prism logger</param>
        /// 
        /// <remarks>
        /// The constructor is used for constructor injection from the MEF application container.
        /// </remarks>
        [ImportingConstructor]
        public RestCommunication(ILoggerFacade logger)
        {
            Logger = logger;
        }

        #endregion



        #region Public Methods

        /// <summary>Check availability of method</summary>
        ///
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="operation">Operation name</param>
        /// 
        /// <returns>Flag status</returns>
        public bool IsSupportedOperation(string connectRef, string operation)
        {
            // An unknown connectRef throws KeyNotFoundException instead of returning a status. The
            // list checked is the one captured in ConnectEx, which includes "property" when the
            // server reported DirectPropertyAccess.
            return _connectionList[connectRef].Server.IsSupportedOperation(operation);
        }


        /// <summary>Get all connection references</summary>
        /// 
        /// <param name="connectRefsList">List of connection references</param>
        ///
        /// <returns>Connection state</returns>
        public int GetAllConnectionReferences(out List<string> connectRefsList)
        {
            int connectionState = (int)StatusCodes.Good;

            // This is a snapshot of the current keys, so later ConnectEx or Disconnect calls do
            // not change the returned list. It is empty when no connection is open.
            connectRefsList = new List<string>(_connectionList.Keys);
            if (connectRefsList == null)
            {
                connectionState = (int)StatusCodes.ConnectionListFailure;
            }

            return connectionState;
        }


        /// <summary>Get READER connection specifications</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="binding">Binding information</param>
        ///
        /// <returns>Connection state</returns>
        public int ConnectionBindingInfo(string connectRef, out EwsBindingConfig binding)
        {
            // Returns the EwsBindingConfig stored by ConnectEx. An unknown connectRef throws
            // KeyNotFoundException, and the status is always Good.
            RestConnection conn = _connectionList[connectRef];
            binding = conn.Binding;

            return (int)StatusCodes.Good;
        }


        /// <summary>Get connection server information</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="server">Server information</param>
        ///
        /// <returns>Connection state</returns>
        public int GetConnectionServerInfo(string connectRef, out EwsServerInfo server)
        {
            // The server information is captured once in ConnectEx and is not refreshed by
            // GetWebServiceInformation. An unknown connectRef throws KeyNotFoundException.
            RestConnection conn = _connectionList[connectRef];
            server = conn.Server;

            return (int)StatusCodes.Good;
        }


        /// <summary>Close all established connections</summary>
        /// 
        /// <returns>Connection state</returns>
        public int CloseAllConnections()
        {
            int connectionState = (int)StatusCodes.Good;

            // The keys are copied first because Disconnect removes entries, and removing from a
            // Dictionary while enumerating its Keys throws InvalidOperationException. Only the
            // status of the last Disconnect is returned, overwriting earlier ones. With no
            // connections the result is Good.
            List<string> tempConnectRefsList = new List<string>(_connectionList.Keys);
            foreach (var key in tempConnectRefsList)
            {
                connectionState = this.Disconnect(key);
            }

            return connectionState;
        }


        /// <summary>Create new communication connection to web service</summary>
        /// 
        /// <param name="address">Enpoint address of communication service</param>
        /// <param name="connectRef">Connection reference (key)</param>
        ///
        /// <returns>Connection state</returns>
        public int ConnectEx(string address, out string connectRef)
        {
            // Anonymous access with no credentials. Binding defaults come from the next overload.
            EwsSecurity security = new EwsSecurity()
            {
                AuthenticationScheme = AuthenticationSchemes.Anonymous,
                Password = null,
                Username = null
            };

            return this.ConnectEx(address, security, out connectRef);
        }


        /// <summary>Create new communication connection to web service secured by message protection</summary>
        /// 
        /// <param name="address">Enpoint address of communication service</param>
        /// <param name="security">Security information for message protection</param>
        /// <param name="connectRef">Connection reference (key)</param>
        ///
        /// <returns>Connection state</returns>
        public int ConnectEx(string address, EwsSecurity security, out string connectRef)
        {
            // Timeouts are whole seconds, converted with TimeSpan.FromSeconds later, so 10 means
            // 00:00:10. Sizes are bytes: 65536 is 64 KiB per message and 524288 is a 512 KiB pool.
            // Keep MaxBufferSize equal to MaxReceivedMessageSize, because WCF rejects differing
            // values in buffered transfer mode.
            EwsBindingConfig config = new EwsBindingConfig
            {
                MessageVersion = System.ServiceModel.Channels.MessageVersion.None,
                Protocol = ProtocolType.HTTP,
                AllowCookies = true,
                AuthenticationScheme = AuthenticationSchemes.Anonymous,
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


        /// <summary>Create new communication connection to web service secured by message protection</summary>
        /// 
        /// <param name="address">Enpoint address of communication service</param>
        /// <param name="security">Security information for message protection</param>
        /// <param name="config">SOAP protocol binding configuration of service</param>
        /// <param name="connectRef">Connection reference (key)</param>
        ///
        /// <returns>Connection state</returns>
        public int ConnectEx(string address, EwsSecurity security, EwsBindingConfig config, out string connectRef)
        {
            // Tolerance stays null for connections created through this overload.
            return this.ConnectEx(address, security, config, null, out connectRef);
        }


        /// <summary>Create new communication connection to web service</summary>
        /// 
        /// <param name="address">Enpoint address of communication service</param>
        /// <param name="security">Security information for message protection</param>
        /// <param name="config">SOAP protocol binding configuration of service</param>
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="tolerance">limits defining service response content tolerance</param>
        ///
        /// <returns>Connection state</returns>
        public int ConnectEx(string address, EwsSecurity security, EwsBindingConfig config, EwsContentTolerance tolerance, out string connectRef)
        {
            // Builds a channel factory for IRestService and probes the server for its information.
            // Only if that succeeds is the connection stored under a new GUID key. connectRef
            // stays null on every non-Good return. address and security must be non-null, since
            // both are dereferenced before any try.
            RestConnection conn = new RestConnection();
            connectRef = null;

            WebChannelFactory<IRestService> cf = null;

            // Select binding by address string parameter and message protection setting:
            // log the error and return with connection state [-1] in case of failure
            if (address.Contains("https"))
            {
                if (security.AuthenticationScheme == AuthenticationSchemes.Basic)
                {
                    WebHttpBinding binding = new WebHttpBinding();
                    binding.Security.Mode = WebHttpSecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                    cf = new WebChannelFactory<IRestService>(binding, new EndpointAddress(address).Uri);
                    cf.Credentials.UserName.UserName = security.Username;
                    cf.Credentials.UserName.Password = security.Password;
                }
                else
                {
                    WebHttpBinding binding = new WebHttpBinding();
                    binding.Security.Mode = WebHttpSecurityMode.Transport;

                    cf = new WebChannelFactory<IRestService>(binding, new EndpointAddress(address).Uri);
                }
            }
            else
            {
                if (security.AuthenticationScheme == AuthenticationSchemes.Basic)
                {
                    WebHttpBinding binding = new WebHttpBinding();
                    // TransportCredentialOnly sends the Basic header over plain HTTP without TLS.
                    // WCF refuses Transport mode for an http address.
                    binding.Security.Mode = WebHttpSecurityMode.TransportCredentialOnly;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                    cf = new WebChannelFactory<IRestService>(binding, new EndpointAddress(address).Uri);
                    cf.Credentials.UserName.UserName = security.Username;
                    cf.Credentials.UserName.Password = security.Password;
                }
                else
                {
                    // The default WebHttpBinding uses security mode None.
                    WebHttpBinding binding = new WebHttpBinding();

                    cf = new WebChannelFactory<IRestService>(binding, new EndpointAddress(address).Uri);
                }
            }

            if (cf == null)
            {
                return (int)StatusCodes.CommunicationError;
            }

            // Timeouts and message sizes of the binding configuration
            WebHttpBinding configured = (WebHttpBinding)cf.Endpoint.Binding;
            configured.OpenTimeout = TimeSpan.FromSeconds(config.OpenTimeout);
            configured.CloseTimeout = TimeSpan.FromSeconds(config.CloseTimeout);
            configured.SendTimeout = TimeSpan.FromSeconds(config.SendTimeout);
            configured.ReceiveTimeout = TimeSpan.FromSeconds(config.ReceiveTimeout);
            configured.MaxBufferPoolSize = config.MaxBufferPoolSize;
            configured.MaxBufferSize = config.MaxBufferSize;
            configured.MaxReceivedMessageSize = config.MaxReceivedMessageSize;

            // No request is sent here. The first service call below is the first network traffic,
            // so an unreachable server shows up as an exception there.
            IRestService client = cf.CreateChannel();
            WebServiceInformationResponse serverInfo;

            // Read server information
            // in case the service is not available return with connection state [-1]
            // in case no valid service information is received return with connection state [-4]
            try
            {
                // A null result gets one retry. An exception from either call ends in the catch
                // with CommunicationError.
                serverInfo = client.json_GetWebServiceInfo();
                if (serverInfo == null)
                {
                    serverInfo = client.json_GetWebServiceInfo();
                }

                // Save server information in new list entry and and new channel as new communication
                // connection
                // log the error and return with connection state [-1] in case of server failure
                // log the error and return with connection state [-4] in case no server information was
                // returned
                if ((serverInfo != null) && !serverInfo.MajorVersion.Equals("Unknown"))
                {
                    conn.Server = new EwsServerInfo();
                    conn.Server.EndpointAddress = address;
                    conn.Server.MajorVersion = serverInfo.MajorVersion;
                    conn.Server.MinorVersion = serverInfo.MinorVersion;
                    conn.Server.TargetNamespace = serverInfo.UsedNamespace;

                    List<string> serverOperationList = new List<string>();
                    // A null SupportedOperations makes AddRange throw ArgumentNullException, which
                    // the catch turns into CommunicationError.
                    serverOperationList.AddRange(serverInfo.SupportedOperations);

                    if (serverInfo.DirectPropertyAccess)
                    {
                        // "property" is a pseudo-operation name, so IsSupportedOperation can
                        // report direct property access like any other operation.
                        serverOperationList.Add("property");
                    }

                    conn.Server.SetSupportedOperations(serverOperationList);

                    conn.Security = security;
                    conn.Binding = config;

                    conn.Client = client;
                    conn.Tolerance = tolerance;

                    // Guid.ToString() yields the 36-character form
                    // xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx, which is the handle every other method
                    // takes. The dictionary is only written at this last step, so any earlier
                    // failure leaves it untouched.
                    connectRef = Guid.NewGuid().ToString();
                    conn.ConnectReference = connectRef;
                    _connectionList.Add(connectRef, conn);
                }
                else
                {
                    // Reached for a null response after the retry, or for a MajorVersion of
                    // "Unknown". Abort releases the factory and its channel without a close
                    // exchange.
                    cf.Abort();
                    return (int)StatusCodes.NoValidServerInformation;
                }

            }
            catch (Exception cex)
            {
                Logger.Log(string.Format("ClientRestComModule - Connecting error: {0}", cex.Message),
                     Category.Warn, Priority.High);
                // The factory is aborted so no opened channel outlives a failed connect.
                cf.Abort();
                return (int)StatusCodes.CommunicationError;
            }

            return (int)StatusCodes.Good;
        }


        /// <summary>Close existing communication connection to web service</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        ///
        /// <returns>Connection state</returns>
        public int Disconnect(string connectRef)
        {
            // Returns UnknownConnection for a reference that is not in the list or has no client.
            // Good is returned only after the entry is removed and its channel aborted.
            int connectionState = (int)StatusCodes.Good;

            bool containsKey = false;

            // Equivalent to ContainsKey; string == compares ordinally.
            foreach (var key in _connectionList.Keys)
            {
                if (key == connectRef)
                {
                    containsKey = true;
                }
            }

            if (containsKey)
            {

                RestConnection conn = _connectionList[connectRef];
                IRestService client = conn.Client;

                // Remove and close the specified connection 
                // log the error and return with connection state [-5] in case of client failure
                // log the error and return with connection state [-6] in case of list failure 
                if (client != null)
                {
                    // The entry is removed before the channel is aborted. The proxy from
                    // CreateChannel implements IClientChannel, so the cast below holds, and Abort
                    // ends the channel at once without a close exchange.
                    if (!_connectionList.Remove(connectRef))
                    {
                        connectionState = (int)StatusCodes.ConnectionListFailure;
                    }
                    else
                    {
                        ((IClientChannel)client).Abort();
                        connectionState = (int)StatusCodes.Good;
                    }
                }
                else
                {
                    connectionState = (int)StatusCodes.UnknownConnection;
                }
            }
            else
            {
                connectionState = (int)StatusCodes.UnknownConnection;
            }

            return connectionState;

        }


        /// <summary>Get web service information</summary>
        ///
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="info">Web service information</param>
        ///
        /// <returns>Connection state</returns>
        public int GetWebServiceInformation(string connectRef, out EwsServerInfo info)
        {
            // Asks the server again and returns a new EwsServerInfo, leaving the copy stored by
            // ConnectEx as is. Unlike ConnectEx, there is no retry on null and no "Unknown" check.
            // On failure info is an empty object, never null. An unknown connectRef throws
            // KeyNotFoundException here, before the try.
            int connectionState = (int)StatusCodes.Good;
            // Prepare connection
            info = new EwsServerInfo();
            RestConnection conn = _connectionList[connectRef];
            IRestService client = conn.Client;

            try
            {
                // Read server information string
                WebServiceInformationResponse serverInfo = client.json_GetWebServiceInfo();
                if (serverInfo != null)
                {
                    info.MajorVersion = serverInfo.MajorVersion;
                    info.MinorVersion = serverInfo.MinorVersion;
                    info.TargetNamespace = serverInfo.UsedNamespace;
                    info.EndpointAddress = conn.Server.EndpointAddress;

                    List<string> serverInfoList = new List<string>();
                    serverInfoList.AddRange(serverInfo.SupportedOperations);

                    if (serverInfo.DirectPropertyAccess)
                    {
                        serverInfoList.Add("property");
                    }

                    info.SetSupportedOperations(serverInfoList);
                }
                else
                {
                    connectionState = (int)StatusCodes.CommunicationError;

                    Logger.Log("ClientRestComModule - Could not get the web service information", 
                        Category.Warn, Priority.High);
                }

            }
            catch (Exception cex)
            {
                connectionState = (int)StatusCodes.CommunicationError;

                Logger.Log(string.Format("ClientRestComModule - Get web service information exception: {0}", 
                    cex.Message),
                    Category.Warn, Priority.High);
            }

            return connectionState;
        }


        /// <summary>Get container items</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="containerIds">Container identification list</param>
        /// <param name="containerList">Container items list</param>
        /// <param name="errorList">List of container request errors</param>
        /// 
        /// <returns>Connection state</returns>
        /// 
        /// <remarks>
        /// The method is used to return the containers in the name space which are addressed by 
        /// the vector of target ids
        /// </remarks>
        public int GetContainerItems(
            string connectRef,
            List<string> containerIds,
            out List<ContainerItemType> containerList,
            out List<ErrorResultType> errorList)
        {
            // Only a list with exactly one id is handled. For any other count, including zero,
            // svc_resp stays null and the result is CommunicationError with empty lists.
            // containerIds must be non-null.
            int connectionState = (int)StatusCodes.Good;
            containerList = new List<ContainerItemType>();
            errorList = new List<ErrorResultType>();
            ContainerItemsResponse svc_resp = null;

            if (containerIds.Count == 1)
            {
                ContainerItemResponse response = null;

                try
                {
                    // A null or empty id requests the root container.
                    if (string.IsNullOrEmpty(containerIds[0]))
                    {
                        // The dictionary lookup sits inside the try, so an unknown connectRef is
                        // logged and reported as CommunicationError.
                        response = _connectionList[connectRef].Client.json_GetRootContainer();
                    }
                    else
                    {
                        response = _connectionList[connectRef].Client.json_GetContainer(containerIds[0]);
                    }
                }
                catch (Exception ex)
                {
                    connectionState = (int)StatusCodes.CommunicationError;

                    Logger.Log(string.Format("ClientRestComModule - GetContainerItems: {0}, {1}", ex.Message, connectRef),
                        Category.Warn, Priority.High);
                }

                if (response != null)
                {
                    // The single response is wrapped in the multi-container shape so the copy loop
                    // below serves both cases.
                    svc_resp = new ContainerItemsResponse();
                    svc_resp.Errors = new List<ErrorResultType>();

                    if (response.Error != null)
                    {
                        svc_resp.Errors.Add(response.Error);
                    }

                    svc_resp.Items = new List<ContainerItemType>();

                    if (response.Item != null)
                    {
                        svc_resp.Items.Add(response.Item);
                    }
                }
            }

            if (svc_resp != null)
            {
                foreach (var error in svc_resp.Errors)
                {
                    errorList.Add(new ErrorResultType { Id = error.Id, Message = error.Message });
                }

                foreach (ContainerItemType container in svc_resp.Items)
                {
                    // Each container is rebuilt with four new lists. These are never null and are
                    // empty when the source had none.
                    ContainerItemType temp = new ContainerItemType
                    {
                        Id = container.Id,
                        Name = container.Name,
                        Description = container.Description,
                        Type = container.Type,
                        Items = new ContainerItemTypeItems()
                    };

                    ContainerItemTypeItems tempItems = temp.Items;
                    tempItems.AlarmItems = new List<AlarmItemType>();
                    tempItems.ContainerItems = new List<ContainerItemSimpleType>();
                    tempItems.HistoryItems = new List<HistoryItemType>();
                    tempItems.ValueItems = new List<ValueItemTypeBase>();

                    // Check whether container have value id-s
                    // In case the handling property PARAM_STRICT_CONTENT_PROCESSING has
                    // [false] and container does not contain any item values leave the
                    // current loop and return with no errors.
                    // Note: Server returns mandatory item elements in a structure with constant
                    // non-null content
                    if (container.Items != null)
                    {
                        // Value item identifications
                        if (container.Items.AlarmItems != null)
                        {
                            foreach (AlarmItemType item in container.Items.AlarmItems)
                            {
                                tempItems.AlarmItems.Add(new AlarmItemType
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                    Description = item.Description,
                                    State = item.State,
                                    ValueItemId = item.ValueItemId
                                });
                            }
                        }

                        if (container.Items.ContainerItems != null)
                        {
                            foreach (ContainerItemSimpleType item in container.Items.ContainerItems)
                            {
                                tempItems.ContainerItems.Add(new ContainerItemSimpleType
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                    Description = item.Description,
                                    Type = item.Type
                                });
                            }
                        }

                        if (container.Items.HistoryItems != null)
                        {
                            foreach (HistoryItemType item in container.Items.HistoryItems)
                            {
                                tempItems.HistoryItems.Add(new HistoryItemType
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                    Description = item.Description,
                                    Type = item.Type,
                                    Unit = item.Unit,
                                    ValueItemId = item.ValueItemId
                                });
                            }
                        }

                        if (container.Items.ValueItems != null)
                        {
                            foreach (ValueItemTypeBase item in container.Items.ValueItems)
                            {
                                tempItems.ValueItems.Add(new ValueItemTypeBase
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                    Description = item.Description,
                                    Type = item.Type,
                                    Unit = item.Unit,
                                    Writeable = item.Writeable
                                });
                            }
                        }
                    }
                    else
                    {
                        // This exception is not caught in this method and propagates to the
                        // caller. With strict processing off, the container is kept with four
                        // empty lists.
                        if (_connectionList[connectRef].Tolerance.StrictContentProcessing)
                        {
                            throw new Exception(string.Format("Parameter does not conform " +
                                "to the specification\nElement: items in ContainerItemType {0}\n" +
                                "Content processing error: NULL value\n\nUse Parameter " +
                                "NO STRICT CONTENT PROCESSING", temp.Id));
                        }
                    }

                    containerList.Add(temp);
                }
            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }


        /// <summary>Get item</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="itemIds">Item identifications</param>
        /// <param name="itemList">Reference to item response list</param>
        /// <param name="errorList">List of item request errors</param>
        /// 
        /// <returns>Connection state</returns>
        /// 
        /// <remarks>
        /// The method is used to return the detail information object which are addressed by the 
        /// vector of target ids
        /// </remarks>
        public int GetItems(
            string connectRef, List<string> itemIds, out ArrayOfItemType itemList, out List<ErrorResultType> errorList)
        {
            // Each id is tried as a value, a history and an alarm item in turn, so n ids cost 3n
            // requests (4 ids mean 12). An id goes to errorList only when none of the three
            // returned an item.
            int connectionState = (int)StatusCodes.Good;

            itemList = new ArrayOfItemType();
            errorList = new List<ErrorResultType>();


            // Dictionary keys collapse duplicate ids, so a duplicate gets at most one error entry.
            // The request loops below still ask for it, and add its items, once per occurrence.
            Dictionary<string, bool> idValidation = new Dictionary<string, bool>();

            foreach (var item in itemIds)
            {
                idValidation[item] = false;
            }

            ItemsResponse svc_resp = new ItemsResponse();
            svc_resp.AlarmItems = new List<AlarmItemType>();
            svc_resp.Errors = new List<ErrorResultType>();
            svc_resp.HistoryItems = new List<HistoryItemType>();
            svc_resp.ValueItems = new List<ValueItemType>();

            ValueItemResponse valueResponse = null;
            foreach (var id in itemIds)
            {
                valueResponse = null;

                try
                {
                    valueResponse = _connectionList[connectRef].Client.json_GetValueItem(id);
                }
                catch (Exception ex)
                {
                    // A failed request only sets the status and the loop goes on.
                    // CommunicationError can therefore come back together with partial results,
                    // and it stays set even if later requests succeed.
                    Logger.Log(string.Format("ClientRestComModule - GetValue error: {0}, {1}", ex.Message, connectRef),
                        Category.Warn, Priority.High);

                    connectionState = (int)StatusCodes.CommunicationError;
                }

                if ((valueResponse != null) && (valueResponse.Item != null))
                {
                    svc_resp.ValueItems.Add(valueResponse.Item);
                    idValidation[id] = true;
                }
            }

            HistoryItemResponse historyResponse = null;
            foreach (var id in itemIds)
            {
                historyResponse = null;

                try
                {
                    historyResponse = _connectionList[connectRef].Client.json_GetHistoryItem(id);
                }
                catch (Exception ex)
                {
                    Logger.Log(string.Format("ClientRestComModule - GetValue error: {0}, {1}", ex.Message, connectRef),
                        Category.Warn, Priority.High);

                    connectionState = (int)StatusCodes.CommunicationError;
                }

                if ((historyResponse != null) && (historyResponse.Item != null))
                {
                    svc_resp.HistoryItems.Add(historyResponse.Item);
                    idValidation[id] = true;
                }
            }

            AlarmItemResponse alarmResponse = null;
            foreach (var id in itemIds)
            {
                alarmResponse = null;

                try
                {
                    alarmResponse = _connectionList[connectRef].Client.json_GetAlarmItem(id);
                }
                catch (Exception ex)
                {
                    Logger.Log(string.Format("ClientRestComModule - GetValue error: {0}, {1}", ex.Message, connectRef),
                        Category.Warn, Priority.High);

                    connectionState = (int)StatusCodes.CommunicationError;
                }

                if (alarmResponse != null && alarmResponse.Item != null)
                {
                    svc_resp.AlarmItems.Add(alarmResponse.Item);
                    idValidation[id] = true;
                }
            }

            // A false entry means none of the three requests produced an item for that id, whether
            // the server had none or the request threw.
            foreach (var key in idValidation.Keys)
            {
                if (idValidation[key] == false)
                {
                    svc_resp.Errors.Add(new ErrorResultType
                    {
                        Id = key,
                        Message = "Item doesn't exist or couldn't read out"
                    });
                }
            }
            

            if (svc_resp != null)
            {
                foreach (var error in svc_resp.Errors)
                {
                    errorList.Add(new ErrorResultType { Id = error.Id, Message = error.Message });
                }

                // The output lists are rebuilt element by element, and all three are non-null even
                // when empty.
                itemList.AlarmItems = new List<AlarmItemType>();
                foreach (AlarmItemType aitem in svc_resp.AlarmItems)
                {
                    itemList.AlarmItems.Add(new AlarmItemType
                    {
                        Id = aitem.Id,
                        Name = aitem.Name,
                        Description = aitem.Description,
                        State = aitem.State,
                        ValueItemId = aitem.ValueItemId
                    });
                }

                itemList.HistoryItems = new List<HistoryItemType>();
                foreach (HistoryItemType hitem in svc_resp.HistoryItems)
                {
                    itemList.HistoryItems.Add(new HistoryItemType
                    {
                        Id = hitem.Id,
                        Name = hitem.Name,
                        Description = hitem.Description,
                        Type = hitem.Type,
                        Unit = hitem.Unit,
                        ValueItemId = hitem.ValueItemId
                    });
                }

                itemList.ValueItems = new List<ValueItemType>();
                foreach (ValueItemType vitem in svc_resp.ValueItems)
                {
                    itemList.ValueItems.Add(new ValueItemType
                    {
                        Id = vitem.Id,
                        Name = vitem.Name,
                        Description = vitem.Description,
                        State = vitem.State,
                        Type = vitem.Type,
                        Unit = vitem.Unit,
                        Value = vitem.Value,
                        Writeable = vitem.Writeable
                    });
                }

            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }


        /// <summary>Get value</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="valueItemIds">Item identifications</param>
        /// <param name="values">Reference to value list</param>
        /// <param name="errorList">List of item request errors</param>
        /// 
        /// <returns>Connection state</returns>
        /// 
        /// <remarks>
        /// The method is used to return the values of items which are addressed by the vector
        /// of item ids
        /// </remarks>
        public int GetValues(
            string connectRef,
            List<string> valueItemIds,
            out List<ValueTypeStateful> values,
            out List<ErrorResultType> errorList)
        {
            // Sends one request per id. Each id ends in exactly one of values or errorList: its
            // value, the server's error, or a locally built error. The status becomes
            // CommunicationError only through an exception, which also gives that id a "Response
            // structure is null" error.
            int connectionState = (int)StatusCodes.Good;
            values = new List<ValueTypeStateful>();
            errorList = new List<ErrorResultType>();

            ValuesResponse svc_resp = new ValuesResponse();
            svc_resp.Errors = new List<ErrorResultType>();
            svc_resp.Values = new List<ValueTypeStateful>();
            ValueResponse response = null;

            foreach (string id in valueItemIds)
            {
                response = null;
                try
                {
                    response = _connectionList[connectRef].Client.json_GetValue(id);
                }

                catch (Exception ex)
                {
                    Logger.Log(string.Format("ClientRestComModule - GetValue error: {0}, {1}", ex.Message, connectRef),
                        Category.Warn, Priority.High);

                    connectionState = (int)StatusCodes.CommunicationError;

                }

                // A value wins over an error in the same response. The server's error is kept as
                // sent, including its Id. If both are null, the result is "No response data in
                // message".
                if (response != null)
                {
                    if (response.Value != null)
                    {
                        svc_resp.Values.Add(response.Value);
                    }
                    else if (response.Error != null)
                    {
                        svc_resp.Errors.Add(response.Error);
                    }
                    else
                    {
                        svc_resp.Errors.Add(new ErrorResultType
                        {
                            Id = id,
                            Message = "No response data in message"
                        });
                    }
                }
                else
                {
                    svc_resp.Errors.Add(new ErrorResultType
                    {
                        Id = id,
                        Message = "Response structure is null"
                    });
                }
            }
            if (svc_resp != null)
            {
                foreach (var error in svc_resp.Errors)
                {
                    errorList.Add(new ErrorResultType { Id = error.Id, Message = error.Message });
                }

                foreach (var val in svc_resp.Values)
                {
                    values.Add(new ValueTypeStateful
                    {
                        Id = val.Id,
                        State = val.State,
                        Value = val.Value
                    });
                }
            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }


        /// <summary>Set value</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="writeItemList">Input data list</param>
        /// <param name="resultList">Results</param>
        /// 
        /// <returns>Connection state</returns>
        /// 
        /// <remarks>
        /// The method is used to write a vector of values to the items which are addressed
        /// </remarks>
        public int SetValue(
            string connectRef,
            List<ValueTypeStateless> writeItemList,
            out List<ResultType> resultList)
        {
            // Sends one json_SetValue request per item, in list order. Every item gets exactly one
            // ResultType, with Success false when the request threw or returned no Result.
            int connectionState = (int)StatusCodes.Good;

            resultList = new List<ResultType>();

            SetValuesResponse svc_resp = new SetValuesResponse();
            svc_resp.Results = new List<ResultType>();

            SetValueResponse response = null;
            foreach (ValueTypeStateless writeitem in writeItemList)
            {
                response = null;
                try
                {
                    response = _connectionList[connectRef].Client.json_SetValue(writeitem.Id, 
                        new SetValueRequest { Value = writeitem.Value });
                }
                catch (Exception ex)
                {
                    Logger.Log(string.Format("ClientRestComModule - GetValue error: {0}, {1}", ex.Message, connectRef),
                        Category.Warn, Priority.High);

                    connectionState = (int)StatusCodes.CommunicationError;

                }

                if (response != null && response.Result != null)
                {
                    svc_resp.Results.Add(response.Result);
                }
                else
                {
                    svc_resp.Results.Add(new ResultType
                    {
                        Id = writeitem.Id,
                        Message = "Missing structure in response",
                        Success = false
                    });
                }
            }


            // Results is empty only when writeItemList was empty, since every item adds one entry.
            // An empty input therefore returns CommunicationError.
            if (svc_resp.Results != null && svc_resp.Results.Count > 0)
            {
                foreach (ResultType res in svc_resp.Results)
                {
                    resultList.Add(new ResultType
                    {
                        Id = res.Id,
                        Message = res.Message,
                        Success = res.Success
                    });
                }
            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }


        /// <summary>Get history</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="param">Parameter for history request</param>
        /// <param name="filter">Filter for history request</param>
        /// <param name="statusResp">Status information for history request</param>
        /// <param name="history">History request</param>
        ///
        /// <returns>Connection state</returns>
        /// 
        /// <remarks>
        /// The method is used to return historical information of the specified value item id in the 
        /// specified time frame
        /// </remarks>
        public int GetHistory(
            string connectRef,
            HistoryParameter param,
            HistoryFilter filter,
            out HistoryResponseStatusType statusResp,
            out HistoryRecordsType history)
        {
            // param and filter must be non-null. The TimeFromSpecified and TimeToSpecified flags
            // are written back into the caller's filter. Both dates valid gives a time-limited
            // request and neither gives an unbounded one. Exactly one valid date returns
            // InvalidParameter before anything is sent.
            int connectionState = (int)StatusCodes.Good;
            statusResp = new HistoryResponseStatusType();
            history = new HistoryRecordsType();

            // Prepared valid timestamps
            // For filter timestamps with [null] value return with connection state [-3]
            if (Validation.ValidateDate(filter.TimeFrom) && Validation.ValidateDate(filter.TimeTo))
            {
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
                return (int)StatusCodes.InvalidParameter;
            }

            // A request needs either an item id for a new query or a MoreDataRef for the next
            // page.
            if (param.Id == null && param.MoreDataRef == null)
            {
                return (int)StatusCodes.InvalidParameter;
            }

            // Send history request with correct filter information and store history properties
            // log the error and retun with connection state [-1] in case of failure
            HistoryResponse response = null;

            try
            {
                // A set Id takes precedence, so MoreDataRef is used only when Id is null.
                if (param.Id == null)
                {
                    response = _connectionList[connectRef].Client.json_GetHistory_paging(param.MoreDataRef);
                }
                else
                {
                    response = _connectionList[connectRef].Client.json_GetHistory(param.Id,
                        filter.TimeFrom, filter.TimeTo);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("ClientRestComModule - GetHistory error: {0}, {1}", ex.Message, connectRef),
                    Category.Warn, Priority.High);
                connectionState = (int)StatusCodes.CommunicationError;
            }

            if (response != null && response.Status != null)
            {
                // To fetch the next page while MoreDataAvailable is set, the caller passes this
                // MoreDataRef back in param.MoreDataRef with Id null.
                statusResp.MoreDataAvailable = response.Status.MoreDataAvailable;
                statusResp.MoreDataRef = response.Status.MoreDataRef;
                statusResp.TimeFrom = response.Status.TimeFrom;
                statusResp.TimeTo = response.Status.TimeTo;

                history.Type = response.Records.Type;
                history.Unit = response.Records.Unit;
                history.ValueItemId = response.Records.ValueItemId;

                history.List = new List<HistoryRecordType>();
                foreach (HistoryRecordType item in response.Records.List)
                {
                    history.List.Add(new HistoryRecordType
                    {
                        State = item.State,
                        TimeStamp = item.TimeStamp,
                        Value = item.Value
                    });
                }
            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }
            return connectionState;
        }


        /// <summary>Get alarm events</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="param">Parameter for history request</param>
        /// <param name="filter">Filter for alarm events request</param>
        /// <param name="statusResp">Status information of alarm events request</param>
        /// <param name="alarmList">List with alarms</param>
        /// 
        /// <returns>Connection state</returns>
        ///
        /// <remarks>
        /// The method is used to return alarm events information of the specified alarm item id,
        /// filtered by the specified priorit filter
        /// </remarks>
        public int GetAlarmEvents(
            string connectRef, 
            AlarmEventsParameter param, 
            AlarmEventsFilter filter,
            out AlarmResponseStatusType statusResp,
            out List<AlarmEventsType> alarmList)
        {
            int connectionState = (int)StatusCodes.Good;
            statusResp = new AlarmResponseStatusType();
            alarmList = new List<AlarmEventsType>();

            // A null filter means priorities 0 to 1000 and no type. This replaces only the local
            // parameter; the caller's reference stays null.
            if (filter == null)
            {
                filter = new AlarmEventsFilter();
                filter.PriorityFrom = 0;
                filter.PriorityTo = 1000;
                filter.Types = new List<string>();
            }

            string type = string.Empty;

            // Only the first entry of Types is sent, and with an empty list type stays
            // string.Empty. filter.Types must be non-null.
            if (filter.Types.Count > 0)
            {
                Logger.Log("ClientRestComModule - REST interface supports only filter with one alarm type.", 
                    Category.Warn, Priority.High);

                type = filter.Types.First();
            }

            // Send alarm events request with correct filter information and store history properties
            // log the error and retun with connection state [-1] in case of failure
            AlarmEventsResponse response = null;

            try
            {
                // A MoreDataRef selects the next page, and the filter is not sent.
                if (param.MoreDataRef != null)
                {
                    response = _connectionList[connectRef].Client.json_GetAlarmEvents_paging(param.MoreDataRef);
                }
                else
                {
                    response = _connectionList[connectRef].Client.json_GetAlarmEvents(
                        filter.PriorityFrom,
                        filter.PriorityTo,
                        type);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("ClientRestComModule - GetAlarmEvents error: {0}, {1}", ex.Message, connectRef),
                    Category.Warn, Priority.High);
                connectionState = (int)StatusCodes.CommunicationError;
            }

            if (response != null && response.Status != null)
            {
                statusResp.MoreDataAvailable = response.Status.MoreDataAvailable;
                statusResp.MoreDataRef = response.Status.MoreDataRef;
                statusResp.LastUpdate = response.Status.LastUpdate;
                statusResp.NeedsRefresh = response.Status.NeedsRefresh;

                foreach (AlarmEventsType item in response.Alarms)
                {
                    alarmList.Add(new AlarmEventsType {
                        Acknowledgeable = item.Acknowledgeable,
                        ID = item.ID,
                        Message = item.Message,
                        Priority = item.Priority,
                        SourceID = item.SourceID,
                        SourceName = item.SourceName,
                        State = item.State,
                        TimeStampOccurrence = item.TimeStampOccurrence,
                        TimeStampTransition = item.TimeStampTransition,
                        Type = item.Type
                    });
                }
            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }


        /// <summary>Get updated alarm events</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="param">Parameter for history request</param>
        /// <param name="filter">Filter for alarm events request</param>
        /// <param name="statusResp">Status information of updated alarm events request</param>
        /// <param name="alarmList">List with alarms</param>
        /// 
        /// <returns>Connection state</returns>
        ///
        /// <remarks>
        /// The method is used to return updated alarm events information of the specified alarm item
        /// id, filtered by the specified priority filter
        /// </remarks>
        public int GetUpdatedAlarmEvents(
            string connectRef,
            UpdatedAlarmEventsParameter param,
            AlarmEventsFilter filter,
            out AlarmResponseStatusType statusResp,
            out List<AlarmEventsType> alarmList)
        {
            // Unlike GetAlarmEvents, a null filter gets no defaults. It works only together with
            // param.MoreDataRef. Otherwise reading its priorities throws NullReferenceException
            // inside the try, which is reported as CommunicationError.
            int connectionState = (int)StatusCodes.Good;
            statusResp = new AlarmResponseStatusType();
            alarmList = new List<AlarmEventsType>();

            // Send alarm events request with correct filter information and store history properties
            // log the error and retun with connection state [-1] in case of failure
            UpdatedAlarmEventsResponse response = null;

            string type = string.Empty;

            if (filter != null && filter.Types.Count > 0)
            {
                Logger.Log("ClientRestComModule - REST interface supports only filter with one alarm type.", 
                    Category.Warn, Priority.High);

                type = filter.Types.First();
            }

            try
            {
                if (param.MoreDataRef != null)
                {
                    response = _connectionList[connectRef].Client.json_GetUpdatedAlarmEvents_paging(param.MoreDataRef);
                }
                else
                {
                    response = _connectionList[connectRef].Client.json_GetUpdatedAlarmEvents(
                        filter.PriorityFrom,
                        filter.PriorityTo,
                        type,
                        param.LastUpdate);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("ClientRestComModule - GetUpdatedAlarmEvents error: {0}, {1}", ex.Message, connectRef),
                    Category.Warn, Priority.High);
                connectionState = (int)StatusCodes.CommunicationError;
            }

            if (response != null && response.Status != null)
            {
                statusResp.MoreDataAvailable = response.Status.MoreDataAvailable;
                statusResp.MoreDataRef = response.Status.MoreDataRef;
                statusResp.LastUpdate = response.Status.LastUpdate;
                statusResp.NeedsRefresh = response.Status.NeedsRefresh;

                foreach (AlarmEventsType item in response.Alarms)
                {
                    alarmList.Add(new AlarmEventsType
                    {
                        Acknowledgeable = item.Acknowledgeable,
                        ID = item.ID,
                        Message = item.Message,
                        Priority = item.Priority,
                        SourceID = item.SourceID,
                        SourceName = item.SourceName,
                        State = item.State,
                        TimeStampOccurrence = item.TimeStampOccurrence,
                        TimeStampTransition = item.TimeStampTransition,
                        Type = item.Type
                    });
                }
            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }


        /// <summary>Acknowledge alarm events</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="alarmItemIds">list of alarms ids</param>
        /// <param name="resultList">List with responses</param>
        /// 
        /// <remarks>
        /// The method is used to acknowledge alarm events of the specified alarm ids
        /// </remarks>
        public int AcknowledgeAlarmEvent(
            string connectRef,
            List<string> alarmItemIds,
            out List<ResultType> resultList)
        {
            // Sends one request per id, in list order. Every id gets exactly one ResultType, with
            // Success false and "Response structure is null" when the request threw or returned
            // nothing. An empty id list returns CommunicationError.
            int connectionState = (int)StatusCodes.Good;
            resultList = new List<ResultType>();

            AcknowledgeAlarmEventsResponse response = new AcknowledgeAlarmEventsResponse();
            response.Results = new List<ResultType>();

            AcknowledgeAlarmEventResponse svc_response = null;

            foreach (string id in alarmItemIds)
            {
                svc_response = null;

                try
                {
                    svc_response = _connectionList[connectRef].Client.json_AcknowledgeAlarmEvent(id);
                }
                catch (Exception cex)
                {
                    Logger.Log(string.Format("ClientRestComModule - AcknowledgeAlarmEvent error: {0}, {1}",
                        cex.Message, connectRef), Category.Warn, Priority.High);
                    connectionState = (int)StatusCodes.CommunicationError;
                }

                if (svc_response != null)
                {
                    response.Results.Add(svc_response);
                }
                else
                {
                    response.Results.Add(new ResultType
                    {
                        Id = id,
                        Message = "Response structure is null",
                        Success = false
                    });
                }
            }

            if (response != null && response.Results.Count > 0)
            {
                foreach (ResultType res in response.Results)
                {
                    resultList.Add(new ResultType
                    {
                        Id = res.Id,
                        Message = res.Message,
                        Success = res.Success
                    });
                }
            }
            else
            {
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }


        /// <summary>Get types of supported alarms</summary>
        /// 
        /// <param name="connectRef">Connection reference (key)</param>
        /// <param name="types">List of alarm types</param>
        /// 
        /// <returns>Connection state</returns>
        public int GetAlarmEventTypes(
            string connectRef,
            out List<string> types)
        {
            int connectionState = (int)StatusCodes.Good;
            types = new List<string>();

            AlarmEventTypesResponse response = null;
            try
            {
                response = _connectionList[connectRef].Client.json_GetAlarmEventTypes();
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("ClientRestComModule - GetAlarmEventTypes error: {0}, {1}", ex.Message, connectRef),
                    Category.Warn, Priority.High);

                connectionState = (int)StatusCodes.CommunicationError;
            }

            if (response != null)
            {
                // types becomes the response's own list, so a null response.Types reaches the
                // caller as null despite the empty-list initialisation. After an exception this
                // branch is skipped and the error is logged twice, here and in the catch.
                types = response.Types;
            }
            else
            {
                Logger.Log(string.Format("ClientRestComModule - GetAlarmEventTypes error: response is null, {0}", connectRef),
                    Category.Warn, Priority.High);
                connectionState = (int)StatusCodes.CommunicationError;
            }

            return connectionState;
        }

        #endregion
    }
}
