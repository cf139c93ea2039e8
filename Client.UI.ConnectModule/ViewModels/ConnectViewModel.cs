/*
 * Backs the connect screen. It loads named server profiles from an XML file into the list the view
 * binds to. Choosing a profile copies it into the editable connection fields, and those fields are
 * written back as a profile on save, or a profile is removed on delete. Connecting runs on a
 * low-priority background thread: it turns the fields into security, binding, tolerance and event
 * settings, opens the connection through the client communication service, resolves one root
 * container and hands the connection to the server manager. A dispatcher timer, started and
 * stopped on the UI thread, drives a looping progress value while that thread runs, and connect
 * errors are shown in a message box queued back to that thread. Other modules can also start a
 * connection through a shared application command that carries a profile, once the user confirms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Client.Infrastructure;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Client.UI.ConnectModule.Model;
using Client.UI.ConnectModule.Models;
using Client.UI.ConnectModule.Views;
using CommonTypes;
using System.Threading;
using CommonTypes.DataExchange;
using System.ServiceModel;
using Client.Infrastructure.Constants;


namespace Client.UI.ConnectModule.ViewModels
{
    /// <summary>
    /// Exported through MEF so the view can import it. As a Prism navigation target it adds its own
    /// menu view to the menu bar region when shown and removes that menu when left.
    /// </summary>
    [Export]
    public class ConnectViewModel : ViewModelBase, INavigationAware
    {

        #region Fields
        /// <summary>
        /// Lower bound, upper bound and step of the looping progress value that Timer_Tick
        /// advances.
        /// </summary>
        private const double Progress_Min = 0;
        private const double Progress_Max = 10;
        private const double Progress_Inc = 1;
        /// <summary>
        /// Seconds between progress ticks, passed to TimeSpan.FromSeconds in the constructor.
        /// </summary>
        private const double Timer_Interval = 1;

        private readonly IRegionManager RegionManager;
        private readonly IServerManager ServerManager;
        private readonly IClientCommunication Services;
        /// <summary>
        /// Dispatcher of the thread that built the view model. The connect thread uses it to reach
        /// the timer, the progress value and the message boxes on that thread.
        /// </summary>
        private readonly Dispatcher _Dispatcher;
        /// <summary>
        /// The latest connect thread. Connect replaces it on every call, and Cancel checks and
        /// aborts whatever it points to.
        /// </summary>
        private Thread ClientConnectThr = null;

        private ConnectProgress _ConnectProgress;
        /// <summary>
        /// A DispatcherTimer raises Timer_Tick on the dispatcher thread. _start enables it and
        /// _stop stops it.
        /// </summary>
        private readonly DispatcherTimer ProgressTimer;

        private ConnectionConfig _ConnectConfig;
        private ConnectionDetails _ConnectData;
        private ServerInfo _ServerInfo;
        #endregion

        #region Properties
        /// <summary>
        /// Holds the profiles read from ServerProfiles.xml. Save and delete change it and call
        /// SaveXML to write it back.
        /// </summary>
        private ServerProfilesManager ProfileManager { get; set; }

        public DelegateCommand<object> ProfileSaveCommand { get; set; }
        public DelegateCommand<object> ProfileDeleteCommand { get; set; }
        public DelegateCommand<object> ProfileChangedCommand { get; set; }
        public DelegateCommand<object> ConnectCommand { get; set; }
        public DelegateCommand<object> CancelCommand { get; set; }
        public DelegateCommand<object> CloseViewCommand { get; set; }
        /// <summary>
        /// Registered with the composite StartConnectionCommand, so other modules can ask this view
        /// model to connect by passing a ServerProfile argument.
        /// </summary>
        public DelegateCommand<object> ConnectFromExternCommand { get; set; }

        public ServerInfo ServerInfo
        {
            get { return this._ServerInfo; }
            set
            {
                this._ServerInfo = value;
                OnPropertyChanged("ServerInfo");
            }
        }
        public ConnectionDetails ConnectData
        {
            get { return this._ConnectData; }
            set
            {
                this._ConnectData = value;
               
                OnPropertyChanged("ConnectData");
            }
        }
        public ConnectionConfig ConnectConfig
        {
            get { return this._ConnectConfig; }
            set
            {
                this._ConnectConfig = value;
                OnPropertyChanged("ConnectConfig");
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a different instance is assigned, not when members of
        /// the current instance change.
        /// </summary>
        public ConnectProgress ConnectProgress
        {
            get { return this._ConnectProgress; }
            set
            {
                if (this._ConnectProgress != value)
                {
                    this._ConnectProgress = value;
                    OnPropertyChanged("ConnectProgress");
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Order matters here. The data objects must exist before the profile names are copied into
        /// ConnectData.ProfileList. The timer is built on the same thread whose dispatcher is
        /// captured first, so its ticks arrive there.
        /// </summary>
        [ImportingConstructor]
        public ConnectViewModel(ILoggerFacade logger, IRegionManager regions, IServerManager manager, IEventAggregator events, IClientCommunication services)
            :
            base(logger, events)
        {
            logger.Log("ConnectUIModule - ViewModel Initialize", Category.Info, Priority.Medium);
            // Captured before anything else so that later background work can marshal back to the
            // constructing thread.
            _Dispatcher = Dispatcher.CurrentDispatcher;
            this.ServerManager = manager;
            this.Services = services;
            this.RegionManager = regions;

            this.ProfileSaveCommand = new DelegateCommand<object>(this.SaveProfile);
            this.ProfileDeleteCommand = new DelegateCommand<object>(this.DeleteProfile);
            this.ProfileChangedCommand = new DelegateCommand<object>(this.ChangeProfile);
            this.ConnectCommand = new DelegateCommand<object>(this.Connect);
            this.CancelCommand = new DelegateCommand<object>(this.Cancel);
            this.CloseViewCommand = new DelegateCommand<object>(this.CloseView);

            this.ConnectFromExternCommand = new DelegateCommand<object>(this.ConnectFromExtern);
            // While this instance stays registered, any execution of StartConnectionCommand
            // elsewhere reaches ConnectFromExtern.
            ApplicationCommands.StartConnectionCommand.RegisterCommand(this.ConnectFromExternCommand);

            this.ConnectConfig = new ConnectionConfig();
            this.ConnectData = new ConnectionDetails();
            this.ServerInfo = new ServerInfo();
            this.ProfileManager = new ServerProfilesManager();
            this.ProfileManager.LoadXML("ServerProfiles.xml");

            // The loaded names seed the bound profile list. No profile's values are copied into
            // the fields at this point.
            foreach (string name in this.ProfileManager.GetProfileNames())
            {
                ConnectData.ProfileList.Add(name);
            }

            this.ProgressTimer = new DispatcherTimer();
            this.ProgressTimer.Interval = TimeSpan.FromSeconds(Timer_Interval);
            this.ProgressTimer.Tick += new EventHandler(this.Timer_Tick);

            ConnectProgress = new ConnectProgress();

        }
        #endregion

        #region Methods

        /// <summary>
        /// Resolves the selected index to a name and then to a stored profile. An empty list or a
        /// negative index leaves the fields untouched. Only the lower bound is checked, so callers
        /// keep SelectedProfile below ProfileList.Count.
        /// </summary>
        private void SelectProfile()
        {
            if (ConnectData.ProfileList.Count == 0 || ConnectData.SelectedProfile < 0)
            {
                return;
            }
            ServerProfile profile = ProfileManager.GetProfile(ConnectData.ProfileList[ConnectData.SelectedProfile]);
            SelectProfile(profile);
        }

        /// <summary>
        /// Copies a stored profile into the view's fields, mapping the profile's text labels onto
        /// list indexes. A null profile changes nothing.
        /// </summary>
        private void SelectProfile(ServerProfile profile)
        {
            if (null != profile)
            {
                this.ConnectData.Endpoint = profile.Address;

                ServerInfo.Business = profile.Info.Business;
                ServerInfo.Location = profile.Info.Location;
                ServerInfo.Contact = profile.Info.Contact;


                // Any auth label other than the two HTTP ones falls back to no authentication.
                if (profile.Authentication.AuthType.Equals("HTTP Auth Digest"))
                {
                    ConnectData.SelectedAuthentication = (int)AuthType.AUTH_HTTP_DIGEST;
                }
                else if (profile.Authentication.AuthType.Equals("HTTP Auth Basic"))
                {
                    ConnectData.SelectedAuthentication = (int)AuthType.AUTH_HTTP_BASIC;
                }
                else
                {
                    ConnectData.SelectedAuthentication = (int)AuthType.AUTH_NONE;
                }

                ConnectData.Username = profile.Authentication.Username;
                ConnectData.Password = profile.Authentication.Password;

                // Any protocol label other than "REST" is treated as SOAP.
                if (profile.Connection.Protocol.Equals("REST"))
                {
                    ConnectConfig.SelectedProtocol = (int)ProtocolType.PROT_REST;
                }
                else
                {
                    ConnectConfig.SelectedProtocol = (int)ProtocolType.PROT_SOAP;
                }

                // A binding label that matches none of the four SOAP texts selects no message
                // version.
                if (profile.Connection.Binding.Equals("SOAP 1.1"))
                {
                    ConnectConfig.SelectedMessageVersion = (int)MessageVersionType.MESSAGE_SOAP_1_1;
                }
                else if (profile.Connection.Binding.Equals("SOAP 1.2"))
                {
                    ConnectConfig.SelectedMessageVersion = (int)MessageVersionType.MESSAGE_SOAP_1_2;
                }
                else if (profile.Connection.Binding.Equals("SOAP 1.2 WS-Addressing Aug 2004"))
                {
                    ConnectConfig.SelectedMessageVersion = (int)MessageVersionType.MESSAGE_SOAP_1_2_ADRESSING_UNI08;
                }
                else if (profile.Connection.Binding.Equals("SOAP 1.2 WS-Addressing 1.0"))
                {
                    ConnectConfig.SelectedMessageVersion = (int)MessageVersionType.MESSAGE_SOAP_1_2_ADRESSING_10;
                }
                else
                {
                    ConnectConfig.SelectedMessageVersion = (int)MessageVersionType.MESSAGE_NONE;
                }
                ConnectConfig.IgnoreNamespace = profile.Connection.NamespaceIgnore;
                // The config holds negated flags. A profile with StrictProcessing true gives
                // NoStrictContentProcessing false, and SaveProfile negates these flags back when
                // storing.
                ConnectConfig.NoStrictContentProcessing = !profile.Connection.StrictProcessing;
                ConnectConfig.NoCookiesAllowed = !profile.Connection.CookiesAllowed;

                ConnectConfig.RootContainerId = profile.Connection.RootId;

                // Numbers become text because the fields are edited as strings. SaveProfile and
                // DoClientConnect parse them back with int.Parse.
                ConnectConfig.OpenTimeout = profile.Connection.OpenTimeout.ToString();
                ConnectConfig.CloseTimeout = profile.Connection.CloseTimeout.ToString();
                ConnectConfig.SendTimeout = profile.Connection.SendTimeout.ToString();
                ConnectConfig.ReceiveTimeout = profile.Connection.ReceiveTimeout.ToString();
                ConnectConfig.MaxBufferPoolSize = profile.Connection.MaxBufferPoolSize.ToString();
                ConnectConfig.MaxBufferSize = profile.Connection.MaxBufferSize.ToString();
                ConnectConfig.MaxReceivedMessageSize = profile.Connection.MaxReceivedMessageSize.ToString();

                ConnectConfig.AlarmEventPollingInterval = profile.Connection.AlarmPollingTime.ToString();
                ConnectConfig.GetValuesPollingInterval = profile.Connection.ValuePollingTime.ToString();
                // A stored block loading size of 0 or less is shown as 10. Any positive value is
                // kept, so 25 shows as "25".
                if (profile.Connection.BlockLoadingSize < 1)
                {
                    ConnectConfig.BlockLoadingSize = "10";
                }
                else
                {
                    ConnectConfig.BlockLoadingSize = profile.Connection.BlockLoadingSize.ToString();
                }
            }
        }

        /// <summary>
        /// Builds a new profile from the current fields and stores it under SelectedProfileName,
        /// replacing any profile with that name. Every numeric field goes through int.Parse, so
        /// non-numeric or out-of-range text throws FormatException or OverflowException before
        /// anything is stored; SaveProfile(object) turns those into a message. Labels are read back
        /// from the lists at the selected indexes, which is the reverse of
        /// SelectProfile(ServerProfile).
        /// </summary>
        private void SaveProfile()
        {
            Logger.Log("ConnectUIModule - Save profile", Category.Info, Priority.Medium);
            ServerProfile profile = new ServerProfile();
            profile.Name = this.ConnectData.SelectedProfileName;
            profile.Address = this.ConnectData.Endpoint;

            // A field that still holds its own label text, such as Business equal to "Business",
            // is stored as "NA" instead.
            if (this.ServerInfo.Business.Equals("Business"))
                profile.Info.Business = "NA";
            else
                profile.Info.Business = this.ServerInfo.Business;

            if (ServerInfo.Location.Equals("Location"))
                profile.Info.Location = "NA";
            else
                profile.Info.Location = this.ServerInfo.Location;

            if (this.ServerInfo.Contact.Equals("Contact"))
                profile.Info.Contact = "NA";
            else
                profile.Info.Contact = this.ServerInfo.Contact;

            // Each stored label is the list entry at the selected index, so SelectProfile can map
            // it back to the same index later.
            profile.Authentication.AuthType = this.ConnectData.AuthenticationList[this.ConnectData.SelectedAuthentication];
            profile.Authentication.Username = this.ConnectData.Username;
            profile.Authentication.Password = this.ConnectData.Password;

            profile.Connection.Protocol = this.ConnectConfig.ProtocolList[this.ConnectConfig.SelectedProtocol];
            profile.Connection.Binding = this.ConnectConfig.MessageVersionList[this.ConnectConfig.SelectedMessageVersion];
            profile.Connection.NamespaceIgnore = ConnectConfig.IgnoreNamespace;
            profile.Connection.StrictProcessing = !ConnectConfig.NoStrictContentProcessing;
            profile.Connection.CookiesAllowed = !ConnectConfig.NoCookiesAllowed;
            // The root id is trimmed before storing. DoClientConnect treats a blank id as a
            // request for the default root.
            profile.Connection.RootId = ConnectConfig.RootContainerId.Trim();
            profile.Connection.OpenTimeout = int.Parse(ConnectConfig.OpenTimeout);
            profile.Connection.CloseTimeout = int.Parse(ConnectConfig.CloseTimeout);
            profile.Connection.SendTimeout = int.Parse(ConnectConfig.SendTimeout);
            profile.Connection.ReceiveTimeout = int.Parse(ConnectConfig.ReceiveTimeout);
            profile.Connection.MaxBufferPoolSize = int.Parse(ConnectConfig.MaxBufferPoolSize);
            profile.Connection.MaxBufferSize = int.Parse(ConnectConfig.MaxBufferSize);
            profile.Connection.MaxReceivedMessageSize = int.Parse(ConnectConfig.MaxReceivedMessageSize);
            profile.Connection.AlarmPollingTime = int.Parse(ConnectConfig.AlarmEventPollingInterval);
            profile.Connection.ValuePollingTime = int.Parse(ConnectConfig.GetValuesPollingInterval);
            profile.Connection.BlockLoadingSize = int.Parse(ConnectConfig.BlockLoadingSize);
            // An existing name is replaced by removing it and then adding the new profile, so the
            // manager never holds two profiles with one name. Both branches write the XML file and
            // rebuild the bound list from the manager.
            if (ProfileManager.ExistsProfile(profile.Name))
            {
                ProfileManager.RemoveProfile(profile.Name);
                ProfileManager.AddProfile(profile);
                ProfileManager.SaveXML();
                UpdateProfileList();
                MessageBox.Show("Existing server profile was modified and stored!", "Server Profile XML", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                ProfileManager.AddProfile(profile);
                ProfileManager.SaveXML();
                UpdateProfileList();
                MessageBox.Show("New server profile was created and stored!", "Server Profile XML", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                ConnectData.SelectedProfile = ConnectData.ProfileList.Count - 1;
            }
            // The last list entry is then selected and copied back into the fields through
            // SelectProfile().
            ConnectData.SelectedProfile = ConnectData.ProfileList.Count - 1;
            SelectProfile();
        }

        /// <summary>
        /// Deletes the selected profile only when the index lies inside the list and the manager
        /// still knows that name. Otherwise nothing is removed and a warning is shown. After a
        /// removal the file is rewritten and the bound list refilled.
        /// </summary>
        private void DeleteProfile()
        {
            Logger.Log("ConnectUIModule - Delete profile", Category.Info, Priority.Medium);
            if (ConnectData.SelectedProfile >= 0 && ConnectData.SelectedProfile < ConnectData.ProfileList.Count && ProfileManager.ExistsProfile(ConnectData.ProfileList[ConnectData.SelectedProfile]))
            {
                ProfileManager.RemoveProfile(ConnectData.ProfileList[ConnectData.SelectedProfile]);
                ProfileManager.SaveXML();
                UpdateProfileList();
                MessageBox.Show("Server profile was deleted!", "Server Profile XML", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox.Show("Server profile doesn't exist!", "Server Profile XML", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Rebuilds the bound list from the manager's names. Clearing first keeps names from being
        /// duplicated, and the names are copied into an array before the loop so it runs over a
        /// fixed snapshot.
        /// </summary>
        public void UpdateProfileList()
        {
            ConnectData.ProfileList.Clear();
            string[] profileNames = ProfileManager.GetProfileNames().ToArray();
            foreach (string name in profileNames)
            {
                ConnectData.ProfileList.Add(name);
            }
        }

        /// <summary>
        /// Starts the connect on a new background thread so the UI stays responsive; as a
        /// background thread it does not keep the process alive. The parameters carry the same
        /// ConnectConfig and ConnectData objects, not copies, so edits made in the view during the
        /// connect are visible to the thread.
        /// </summary>
        private void Connect(object obj)
        {
            Logger.Log("ConnectUIModule - Connect", Category.Info, Priority.Medium);
            this.ClientConnectThr = new Thread(new ParameterizedThreadStart(this.DoClientConnect));
            this.ClientConnectThr.IsBackground = true;
            this.ClientConnectThr.Priority = ThreadPriority.Lowest;
            this.ClientConnectThr.Start(new DoConnectParameters()
            {
                ProfileName = this.ConnectData.SelectedProfileName,
                Config = this.ConnectConfig,
                Details = this.ConnectData,
            });
        }

        /// <summary>
        /// Aborts the current connect thread if one is running. With none running it only logs.
        /// </summary>
        private void Cancel(object obj)
        {
            Logger.Log("ConnectUIModule - Cancel", Category.Info, Priority.Medium);
            if (IsConnectionRunning())
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Asks the content region to navigate to the view registered as "ConnectView".
        /// </summary>
        private void CloseView(object obj)
        {
            this.RegionManager.RequestNavigate("ContentRegion", new Uri("ConnectView", UriKind.Relative));
        }

        /// <summary>
        /// Wraps the save so that a number which won't parse as an int shows a hint instead of
        /// escaping the command. Other exceptions are not caught here.
        /// </summary>
        private void SaveProfile(object obj)
        {
           Logger.Log("ConnectUIModule - SaveProfile", Category.Info, Priority.Medium);
           try
           {
               this.SaveProfile();
           }
           catch (Exception ex) when (ex is FormatException || ex is OverflowException)
           {
               MessageBox.Show("Timeouts, sizes, polling intervals and the block loading size must be whole numbers!", "Server Profile XML", MessageBoxButton.OK, MessageBoxImage.Exclamation);
           }
        }

        private void DeleteProfile(object obj)
        {
           Logger.Log("ConnectUIModule - DeleteProfile", Category.Info, Priority.Medium);
            this.DeleteProfile();
        }

        /// <summary>
        /// Runs when the selected profile changes and copies that profile into the fields.
        /// </summary>
        private void ChangeProfile(object obj)
        {
            Logger.Log("ConnectUIModule - ChangeProfile", Category.Info, Priority.Medium);
            this.SelectProfile();
        }

        /// <summary>
        /// Body of the connect thread. It marks the application busy, starts the progress animation
        /// and builds the settings from the passed fields. It then calls ConnectEx; on success it
        /// reads the server info and one root container, then registers the connection with the
        /// server manager. Every failure ends up as a title and message pair in error, which is
        /// shown once after the try; the animation is stopped in finally and the busy state is
        /// cleared at the end.
        /// </summary>
        private void DoClientConnect(object parameter)
        {
            base.SetApplicationBusyState(true);
            // The parameter is expected to be the DoConnectParameters built by Connect. The
            // endpoint is read once up front, so the later comparison uses the value the connect
            // started with.
            DoConnectParameters doConnectParameters = parameter as DoConnectParameters;
            string endpoint = doConnectParameters.Details.Endpoint;
            this.ConnectProgress.ProgressVisibility = Visibility.Visible;
            this.StartProgressAnimation();
            Tuple<string, string> error = null;
            ContainerItemType root = null;


            try
            {
                // The selected authentication index picks a label from AuthenticationList, and
                // that label is the key into AuthenticationSchemes. The binding below uses the
                // same lookup.
                EwsSecurity securityMode = new EwsSecurity()
                {
                    AuthenticationScheme = doConnectParameters.Details.AuthenticationSchemes[
                        doConnectParameters.Details.AuthenticationList[doConnectParameters.Details.SelectedAuthentication]],
                    Password = doConnectParameters.Details.Password,
                    Username = doConnectParameters.Details.Username
                };

                // Message version and protocol are resolved the same way: index to label to value.
                // Each size, timeout and block size is parsed here, so bad text throws
                // FormatException or OverflowException and ends in the last catch as "Unknown
                // Error".
                EwsBindingConfig bindingInfo = new EwsBindingConfig()
                {
                    MessageVersion = doConnectParameters.Config.AvailableMessageVersion[doConnectParameters.Config.MessageVersionList[doConnectParameters.Config.SelectedMessageVersion]],
                    Protocol = doConnectParameters.Config.AvailableProtocols[doConnectParameters.Config.ProtocolList[doConnectParameters.Config.SelectedProtocol]],
                    AllowCookies = !doConnectParameters.Config.NoCookiesAllowed,
                    AuthenticationScheme = doConnectParameters.Details.AuthenticationSchemes[doConnectParameters.Details.AuthenticationList[doConnectParameters.Details.SelectedAuthentication]],
                    MaxBufferPoolSize = int.Parse(doConnectParameters.Config.MaxBufferPoolSize),
                    MaxBufferSize = int.Parse(doConnectParameters.Config.MaxBufferSize),
                    MaxReceivedMessageSize = int.Parse(doConnectParameters.Config.MaxReceivedMessageSize),
                    OpenTimeout = int.Parse(doConnectParameters.Config.OpenTimeout),
                    ReceiveTimeout = int.Parse(doConnectParameters.Config.ReceiveTimeout),
                    SendTimeout = int.Parse(doConnectParameters.Config.SendTimeout),
                    CloseTimeout = int.Parse(doConnectParameters.Config.CloseTimeout),
                    BlockLoadingSize = int.Parse(doConnectParameters.Config.BlockLoadingSize)
                };
                // With SOAP, any version other than SOAP 1.2 still connects, but it is logged,
                // reported as an error status and raised as a validation issue. REST skips this
                // check.
                if ((bindingInfo.Protocol == ProtocolType.PROT_SOAP) && (bindingInfo.MessageVersion != System.ServiceModel.Channels.MessageVersion.Soap12))
                {
                    Logger.Log(string.Format("Using non-compliant Message version {0} to connect: {1}", bindingInfo.MessageVersion, endpoint), Category.Info, Priority.Medium);
                    base.SendStatus(StatusEventType.Error, string.Format("Using {0} non-compliant to specification!", bindingInfo.MessageVersion));
                    base.SendValidationIssue(ValidationEventType.XMLSchema, "Message version is not compliant", string.Format("The used message version {0} is not compliant to the specification. Use SOAP 1.2.\r\n\t({1})", bindingInfo.MessageVersion, endpoint));
                }

                EwsContentTolerance toleranceBehaviour = new EwsContentTolerance()
                {
                    IgnoreNamespace = doConnectParameters.Config.IgnoreNamespace,
                    StrictContentProcessing = !doConnectParameters.Config.NoStrictContentProcessing
                };

                // The polling settings are not passed to ConnectEx. They travel only with the
                // connection object handed to the server manager.
                EwsEventConfiguration eventConfig = new EwsEventConfiguration()
                {
                    AlarmEventPollingInterval = int.Parse(doConnectParameters.Config.AlarmEventPollingInterval),
                    GetValuesPollingInterval = int.Parse(doConnectParameters.Config.GetValuesPollingInterval)
                };

                string connectRef;

                // Returns a status code and, on success, a reference string that names this
                // connection in later service calls.
                int status = this.Services.ConnectEx(endpoint, securityMode, bindingInfo, toleranceBehaviour, out connectRef);
                Logger.Log(string.Format("ConnectEx - status: {0}, connectRef: {1}", StatusCode.GetStatusCodeString(status), connectRef), Category.Info, Priority.Medium);
                // Success needs both a Good status and a non-null reference. A Good status without
                // a reference falls to the last else and is shown as unreadable service
                // information.
                if (status == (int)StatusCodes.Good && connectRef != null)
                {
                    EwsServerInfo serverInfo;

                    this.Services.GetConnectionServerInfo(connectRef, out serverInfo);
                    Logger.Log(string.Format("GetConnectionServerInfo - connectRef: {0}, serverInfo: {1}", connectRef, serverInfo), Category.Info, Priority.Medium);
                    // Missing server info is turned into a failed connect by throwing; the general
                    // catch reports it as "Unknown Error".
                    if (serverInfo == null)
                    {
                        throw new ApplicationException("Cannot read Service information from Server.");
                    }

                    // For a blank or whitespace root id, the items of the empty id are requested.
                    // Only exactly one container with no errors is accepted: one container and
                    // zero errors sets root, while two containers or any error throws.
                    if (string.IsNullOrWhiteSpace(doConnectParameters.Config.RootContainerId))
                    {
                        List<ContainerItemType> container = null;
                        List<ErrorResultType> errorList = null;
                        List<string> rootList = new List<string>();
                        rootList.Add(string.Empty);
                        status = this.Services.GetContainerItems(connectRef, rootList, out container, out errorList);
                        Logger.Log(string.Format("Case 1 - Get root container items, status: {0}, error list count: {1} container list count:{2}", StatusCode.GetStatusCodeString(status), errorList.Count, container.Count), Category.Info, Priority.Medium);
                        if (status == (int)StatusCodes.Good && container.Count == 1 && errorList.Count == 0)
                        {
                            root = container[0];
                        }
                        else
                            throw new ApplicationException("Case 1 - Cannot get root container for an empty id");
                    }
                    else
                    {
                        // A configured root id is looked up the same way and must also yield
                        // exactly one container and no errors.
                        List<ContainerItemType> container = null;
                        List<ErrorResultType> errorList = null;
                        List<string> rootList = new List<string>();
                        rootList.Add(doConnectParameters.Config.RootContainerId);
                        status = this.Services.GetContainerItems(connectRef, rootList, out container, out errorList);
                        Logger.Log(string.Format("Case 2 - Get root container items, status: {0}, error list count: {1} container list count:{2}", StatusCode.GetStatusCodeString(status), errorList.Count, container.Count), Category.Info, Priority.Medium);
                        if (status == (int)StatusCodes.Good && container.Count == 1 && errorList.Count == 0)
                        {
                            root = container[0];
                        }
                        else
                            throw new ApplicationException(string.Format("Case 2 - Cannot get root container with id: {0}", doConnectParameters.Config.RootContainerId));
                    }

                    // The profile name labels the status message and the connection. An unnamed
                    // connect uses the endpoint address the server reported instead.
                    string logEndpoint = doConnectParameters.ProfileName;
                    if (string.IsNullOrEmpty(logEndpoint))
                    {
                        logEndpoint = serverInfo.EndpointAddress;
                    }

                    base.SendStatus(StatusEventType.Information, "Connect to " + logEndpoint);

                    // Handing the connection to the server manager is the last step of a success.
                    // The root container found above is only used afterwards, to decide whether to
                    // update the endpoint field.
                    this.ServerManager.SetConnection(new Connection(connectRef)
                    {
                        ServerInfo = serverInfo,
                        BindingInfo = bindingInfo,
                        SecurityInfo = securityMode,
                        ToleranceBehaviour = toleranceBehaviour,
                        EventConfig = eventConfig,
                        ProfileName = logEndpoint
                    });
                }
                else if (status == (int)StatusCodes.AuthenticationFailed)
                {
                    // These failures set error and a warning status without throwing, so the
                    // finally block and the message box run just as they do after an exception.
                    error = new Tuple<string, string>("Could Not Connect", "Authentication has Failed.");
                    base.SendStatus(StatusEventType.Warning, "Authentication failed!");
                }
                else if (status == (int)StatusCodes.UnsupportedContentType)
                {
                    error = new Tuple<string, string>("Could Not Connect", "Unsupported content type. Please check message version.");
                    base.SendStatus(StatusEventType.Warning, "Connect failed! (Unsupported content type)");
                }
                else
                {
                    error = new Tuple<string, string>("Could Not Connect", "Service information could not be read from the Server");
                    base.SendStatus(StatusEventType.Warning, "Connecting failed!");
                }
            }
            catch (ThreadAbortException)
            {
                // Cancel aborts this thread. ResetAbort stops the abort from being raised again at
                // the end of this catch, so the rest of the method still runs with error left null
                // and the busy state is cleared.
                Logger.Log("Connect ThreadAbortException", Category.Exception, Priority.High);
                Thread.ResetAbort();
            }
            catch (EndpointNotFoundException ex)
            {
                // Each catch only logs and records a title for the message box. The first matching
                // catch wins, so the general Exception handler has to stay last.
                Logger.Log(string.Format("Connection fault {0}: {1}", ex.GetType().Name, ex.Message), Category.Exception, Priority.High);
                error = new Tuple<string, string>("Endpoint Not Found", ex.Message);
            }
            catch (ProtocolException ex)
            {
                Logger.Log(string.Format("Connection fault {0}: {1}", ex.GetType().Name, ex.Message), Category.Exception, Priority.High);
                error = new Tuple<string, string>("Protocol Not Supported", ex.Message);
            }
            catch (System.ServiceModel.Security.MessageSecurityException ex)
            {
                Logger.Log(string.Format("Connection fault {0}: {1}", ex.GetType().Name, ex.Message), Category.Exception, Priority.High);
                error = new Tuple<string, string>("Authentication Error", ex.Message);
            }
            catch (FaultException ex)
            {
                Logger.Log(string.Format("Connection fault {0}: {1}", ex.GetType().Name, ex.Message), Category.Exception, Priority.High);
                error = new Tuple<string, string>("SOAP Fault", ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("Connection fault {0}: {1}", ex.GetType().Name, ex.Message), Category.Exception, Priority.High);
                error = new Tuple<string, string>("Unknown Error", ex.Message);
            }
            finally
            {
                // Runs on every exit from the try, including after an abort, so the timer is
                // stopped after each attempt.
                this.StopProgressAnimation();
            }

            if (error != null)
            {
                // BeginInvoke queues the message box on the UI thread without waiting, so this
                // thread goes on to clear the busy state while the box is open.
                _Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(error.Item2, error.Item1, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
            }
            else if (this.Services != null)
            {
                if (root != null)
                {
                    // On success, the endpoint field is set back to the value used for the connect
                    // if it was edited meanwhile. Invoke waits for this before the busy state is
                    // cleared.
                    _Dispatcher.Invoke(new Action(() =>
                    {
                        if (!this.ConnectData.Endpoint.Equals(endpoint))
                        {
                            this.ConnectData.Endpoint = endpoint;
                        }
                    }));
                }
            }

            base.SetApplicationBusyState(false);
        }

        /// <summary>
        /// Aborts the thread and drops the reference, so IsConnectionRunning returns false until
        /// Connect starts a new thread.
        /// </summary>
        private void CloseConnection()
        {
            if (IsConnectionRunning())
            {
                ClientConnectThr.Abort();
                ClientConnectThr = null;
            }
        }

        private bool IsConnectionRunning()
        {
            // A thread counts as running while it is alive or in any state other than Stopped, so
            // a thread not yet started also counts.
            return ClientConnectThr != null && (ClientConnectThr.IsAlive || ClientConnectThr.ThreadState != ThreadState.Stopped);
        }

        /// <summary>
        /// Both animation methods can be called from any thread. Invoke runs the change on the
        /// dispatcher thread and blocks until it finishes.
        /// </summary>
        public void StartProgressAnimation()
        {
            _Dispatcher.Invoke(new Action(_start));
        }

        public void StopProgressAnimation()
        {
            _Dispatcher.Invoke(new Action(_stop));
        }
        private void _start()
        {
            // Progress is reset to Progress_Min on every start, so each attempt begins from an
            // empty bar.
            this.ProgressTimer.IsEnabled = true;
            this.ConnectProgress.CurrentProgress = Progress_Min;
            this.ConnectProgress.ProgressVisibility = Visibility.Visible;
        }

        private void _stop()
        {
            this.ProgressTimer.Stop();
            this.ConnectProgress.ProgressVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on the dispatcher thread once per Timer_Interval. At 9 a tick gives 10, which
        /// reaches Progress_Max and drops back to 0, so the shown values cycle from 0 to 9.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            this.ConnectProgress.CurrentProgress += Progress_Inc;
            if (this.ConnectProgress.CurrentProgress >= Progress_Max)
            {
                this.ConnectProgress.CurrentProgress = Progress_Min;
            }
        }

        /// <summary>
        /// Always returns true, so Prism reuses this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Removes the connect menu from the menu bar when leaving. It looks the menu up by the
        /// name used in OnNavigatedTo, and does nothing if the menu is already gone.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            IRegion menuBarRegion = RegionManager.Regions["MenuBarRegion"];
            object view = menuBarRegion.GetView("ConnectMenuView");
            Logger.Log("ConnectModule - AddMenuBar", Category.Info, Priority.Medium);
            if (view != null)
            {
                menuBarRegion.Remove(view);
            }
        }

        /// <summary>
        /// Adds the menu view only when none is registered under that name, so repeated navigation
        /// does not stack copies. The view instance comes from the service locator.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            IRegion menuBarRegion = this.RegionManager.Regions["MenuBarRegion"];
            object view = menuBarRegion.GetView("ConnectMenuView");
            if (view == null)
            {
                Logger.Log("ConnectModule - AddMenuBar", Category.Info, Priority.Medium);
                ConnectMenuView menuView = ServiceLocator.Current.GetInstance<ConnectMenuView>();
                menuBarRegion.Add(menuView, "ConnectMenuView");
            }
        }

        /// <summary>
        /// The command argument must be a ServerProfile; anything else is logged and reported as an
        /// error status. Declining the confirmation does nothing.
        /// </summary>
        private void ConnectFromExtern(object obj)
        {
            ServerProfile profile = obj as ServerProfile;
            if (profile != null)
            {
                // a connection asked for from outside starts only when the user agrees
                if (MessageBox.Show(string.Format("Connect to {0}, as requested from outside?", profile.Address), "Connect", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    StartConnection(profile);
                }
            }
            else
            {
                Logger.Log("ConnectUIModule - Couldn't start connection form extern!", Category.Info, Priority.Medium);
                base.SendStatus(StatusEventType.Error, "Couldn't start connection form extern!");
            }
        }

        /// <summary>
        /// Copies the profile into the fields, names the connection after the profile and starts
        /// the same background connect as the Connect command. The profile need not be one stored
        /// in the manager; its name serves as the connection label.
        /// </summary>
        public void StartConnection(ServerProfile connection)
        {
            Logger.Log("ConnectUIModule - Connect from extern", Category.Info, Priority.Medium);
            SelectProfile(connection);
            this.ConnectData.SelectedProfileName = connection.Name;
            this.Connect(new object());
        }
        #endregion
    }
}
