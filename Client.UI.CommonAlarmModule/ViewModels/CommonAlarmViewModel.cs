/*
 * Keeps a live alarm table for the open server connections and feeds it from several threads.
 * Connection references are queued at construction and on connect events, and a background worker
 * registers one per run: it reads the server's alarm types and full alarm list, then restarts
 * itself while references remain. Once a registration run completes, a polling thread asks each
 * active server for changed alarms, with a ten-second pause before each pass. Filter, refresh and
 * acknowledge commands run as tasks, and changes to bound collections go through the dispatcher
 * captured in the constructor. Server reads share thisLock, and the alarm index is locked while it
 * is edited.
 */
namespace Client.UI.CommonAlarmModule.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Xml.Serialization;
    using CommonTypes.DataExchange;
    using Client.Infrastructure;
    using Client.Infrastructure.DataModel;
    using Client.Infrastructure.Services;
    using Client.Infrastructure.Services.SE_Services.COMMON.Services.CommonAlarmService;
    using Client.UI.CommonAlarmModule.Model;
    using Client.UI.CommonAlarmModule.Views;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Practices.Prism.Logging;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Win32;
    using System.Threading.Tasks;

    /// <summary>
    /// CommonAlarmViewModel
    /// </summary>
    [Export]
    public class CommonAlarmViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Pause before each polling pass of UpdatingLoop, in milliseconds. Because the sleep comes
        /// before the pass, the first automatic update runs ten seconds after the polling thread
        /// starts.
        /// </summary>
        private const int UpdatingTime = 10000;     // 10000ms

        private readonly IClientCommunication ClientCommunication;
        private readonly IServerManager ServerManager;
        private readonly IRegionManager RegionManager;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor. Every Invoke in this class goes
        /// through it, and Invoke blocks the caller until the action has run on that thread.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _Dispatcher;
        
        /// <summary>
        /// Registers one queued server per run. worker_RegistrationComplete restarts it while
        /// references remain, so registrations happen one at a time and never in parallel.
        /// </summary>
        private BackgroundWorker _BgWorker;

        private bool _IsUpdating;
        /// <summary>
        /// Polling thread. It is null until a registration run completes, and StopAutoUpdating sets
        /// it back to null; worker_RegistrationComplete starts polling only while it is null.
        /// </summary>
        private Thread UpdatingThread;
        /// <summary>
        /// Loop condition of UpdatingLoop. StopAutoUpdating clears it, so a loop that has not been
        /// aborted ends after its current pass.
        /// </summary>
        private bool Running;
        private CommonAlarmManager _AlarmManager = new CommonAlarmManager();
        private AlarmFilterOptions _FilterOptions = new AlarmFilterOptions();
        /// <summary>
        /// Connection references waiting for registration. The constructor and ConnectEventHandler
        /// add to it and the worker thread takes from it, so a concurrent queue is used.
        /// </summary>
        private ConcurrentQueue<string> _RegisterServerQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Serialises the server reads (initial, update and filter) against each other. It also
        /// guards additions to and removals from ServerList, which those reads enumerate.
        /// </summary>
        private object thisLock = new object();
        /// <summary>
        /// Priority bounds actually sent to servers, kept as text and parsed with Int32.Parse in
        /// the read methods. They are copied from FilterOptions only after PerformFilterOperation
        /// has clamped them to 0..1000.
        /// </summary>
        private string _PriorityFrom;
        private string _PriorityTo;
        /// <summary>
        /// Alarm types placed in every first request filter. PerformFilterOperation puts at most
        /// one entry here, and leaves it empty when nothing or the "All" entry is selected.
        /// </summary>
        private List<string> _Types = new List<string>();
        /// <summary>
        /// Most recently constructed instance, returned by Instance(). Each construction overwrites
        /// it.
        /// </summary>
        private static CommonAlarmViewModel _instance;
        #region Properties


        #region Commands

        public DelegateCommand<object> FilterCommand { get; set; }
        public DelegateCommand<object> AcknowledgeCommand { get; set; }
        public DelegateCommand<object> SaveCommand { get; set; }
        public DelegateCommand<object> UpdateCommand { get; set; }
        public DelegateCommand<object> ClosingCommand { get; set; }

        public static CommonAlarmViewModel Instance()
        {
            return _instance;
        }
        #endregion

        public bool IsUpdating
        {
            get { return _IsUpdating; }
            set 
            { 
                _IsUpdating = value;
                OnPropertyChanged("IsUpdating"); 
            }
        }

        /// <summary>
        /// Raw filter input from the view. It affects requests only when PerformFilterOperation
        /// validates it and copies it into the private priority and type fields.
        /// </summary>
        public AlarmFilterOptions FilterOptions
        {
            get { return _FilterOptions; }
            set 
            { 
                _FilterOptions = value;
                OnPropertyChanged("FilterOptions"); 
            }
        }

        /// <summary>
        /// Holds the collections the view binds to. This class edits those collections and
        /// sometimes replaces one of them as a whole.
        /// </summary>
        public CommonAlarmManager AlarmManager
        {
            get { return _AlarmManager; }
            set 
            { 
                _AlarmManager = value; 
                OnPropertyChanged("AlarmManager"); 
            }
        }

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonAlarmViewModel"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="services">The client communications interface.</param>
        /// <param name="events">The event aggregator.</param>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="regions">The region manager.</param>
        [ImportingConstructor]
        public CommonAlarmViewModel(ILoggerFacade logger, IClientCommunication services, IEventAggregator events, IServerManager serverManager, IRegionManager regions)
            : base(logger, events)
        {
            _instance = this;
            // Initialize view

            Logger.Log("CommonAlarmViewModel - Initialize", Category.Info, Priority.Medium);
            // Captured here, so every later Invoke runs its work on whichever thread constructed
            // the view model.
            _Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher; 
            ClientCommunication = services;
            ServerManager = serverManager;
            RegionManager = regions;

            // initialize commands

            this.FilterCommand = new DelegateCommand<object>(PerformFilterOperation);
            this.AcknowledgeCommand = new DelegateCommand<object>(PerformAcknowledgeOperation);
            this.SaveCommand = new DelegateCommand<object>(SaveOperation);
            this.UpdateCommand = new DelegateCommand<object>(UpdateOperation);
            this.ClosingCommand = new DelegateCommand<object>(Closing);

            // Hooks ClosingCommand into the application-wide exit command, so the exit path stops
            // the polling thread.
            ApplicationCommands.ExitCommand.RegisterCommand(ClosingCommand);


            IsUpdating = false;

            // Default filter covers the whole accepted priority range, 0 to 1000, with no type
            // restriction until the user applies a filter.
            _PriorityFrom = "0";
            _PriorityTo = "1000";
            _Types.Clear();

            // Prepare worker for registering servers

            this._BgWorker = new BackgroundWorker();
            this._BgWorker.WorkerSupportsCancellation = true;
            this._BgWorker.DoWork += new DoWorkEventHandler(worker_DoRegistration);
            this._BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RegistrationComplete);

            // start up registration loop

            foreach (string connectRef in ServerManager.GetOpenConnections())
            {
                _RegisterServerQueue.Enqueue(connectRef);
            }
            // Starts the first registration run. The worker handles one reference and the
            // completion handler chains further runs, so every reference queued above is processed
            // in turn.
            this._BgWorker.RunWorkerAsync();

            // Both handlers are delivered on the UI thread, so connect and disconnect handling
            // never run at the same time as other UI-thread work.
            this.EventAggregator.GetEvent<ConnectEvent>().Subscribe(this.ConnectEventHandler, ThreadOption.UIThread);
            this.EventAggregator.GetEvent<DisconnectEvent>().Subscribe(this.DisconnectEventHandler, ThreadOption.UIThread);

            // The "All" entry has an empty ServerRef and Value. Selecting it clears the type
            // filter, because PerformFilterOperation ignores a selected type whose Value is empty.
            AlarmManager.AlarmTypesList.Add(new AlarmType() { ServerName = "All", ServerRef = "", Value = "" });
        }

        /// <summary>
        /// Reached through ClosingCommand when the application exits; it ends the polling thread.
        /// </summary>
        public void FinalizeModule()
        {
            StopAutoUpdating();
        }

        /// <summary>
        /// Register a server from list of server
        /// </summary>
        public void RegisterServer(string connectRef)
        {
            // Runs on the worker thread, with IsUpdating raised for the whole registration.
            IsUpdating = true;

            // Get server connect info
            ConnectionInfo connectInfo = ServerManager.GetServerInfo(connectRef);

            // Create new servertag
            ServerDataTypes server = new ServerDataTypes()
            {
                Name = connectInfo.ProfileName, 
                ServerRef = connectInfo.ConnectRef,
                Endpoint = connectInfo.ServerInfo.EndpointAddress   
            };

            // A server takes part in reading only if it supports both the full read and the update
            // read. Otherwise it is still listed, but inactive, and every read method skips it.
            if (connectInfo.ServerInfo.IsSupportedOperation("GetAlarmEvents") && connectInfo.ServerInfo.IsSupportedOperation("GetUpdatedAlarmEvents"))
            {
                server.SupportsAlarmServices = true;
                server.IsActive = true;
            }
            else
            {
                server.SupportsAlarmServices = false;
                server.IsActive = false;
            }

            // Add alarm data from the new 
            CreateAlarmList(server);

            // Add server to the list
            AddServerToList(server);

            IsUpdating = false;
        }

        /// <summary>
        /// Called on the UI thread from DisconnectEventHandler. It builds a new alarm list without
        /// the server's points and swaps it in. Removal of the server and its types is handed to a
        /// task that first waits for thisLock.
        /// </summary>
        public void UnregisterServer(string connectRef)
        {
            IsUpdating = true;

            ObservableCollection<AlarmEventPointExtended> tempAlarmDataList = new ObservableCollection<AlarmEventPointExtended>();

            lock (AlarmManager.AlarmDataList)
            {
                tempAlarmDataList = new ObservableCollection<AlarmEventPointExtended>();

                //remove server from list, on the UI thread once the updating doesn't go through it
                Task.Factory.StartNew(() =>
                    {
                        // Holding thisLock keeps the removal from changing ServerList while a read
                        // is enumerating it. A foreach over a modified collection would throw.
                        lock (thisLock)
                        {
                            this._Dispatcher.Invoke((Action)(() =>
                                {
                                    RemoveServerFromList(connectRef);
                                }));
                        }
                    });

                // Points from other servers are copied into the new list. For the disconnected
                // server's points, only their index entries are dropped.
                foreach (AlarmEventPointExtended point in AlarmManager.AlarmDataList)
                {
                    if (!point.ServerReference.Equals(connectRef))
                    {
                        tempAlarmDataList.Add(point);
                    }
                    else
                    {
                        this._Dispatcher.Invoke((Action)(() =>
                        {
                            lock (AlarmManager.AlarmDataIndex)
                            {
                                AlarmManager.AlarmDataIndex.Remove(point.EventID);
                            }
                        }));
                    }
                }

                // The list is replaced as a whole after the loop, rather than having items removed
                // while it is being enumerated.
                AlarmManager.AlarmDataList = tempAlarmDataList;
            }

            IsUpdating = false;
        }

        /// <summary>
        /// Adds the server only when neither its reference nor its endpoint is already listed.
        /// Alarm types are requested only inside that check, so a duplicate costs no type request.
        /// </summary>
        private void AddServerToList(ServerDataTypes server)
        {
            if (  ! ServerExists(server))
            {
                /*Server doesn't exist in list, add it*/
                if (server.SupportsAlarmServices)
                {
                    AddAlarmTypes(server);
                }

                // Taking thisLock keeps this addition from changing ServerList while a read on
                // another thread is enumerating it.
                lock (thisLock)
                {
                    this._Dispatcher.Invoke((Action)(() =>
                        {
                            AlarmManager.ServerList.Add(server);
                        }));
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread. It removes the server's alarm types, then the first
        /// server with a matching reference, and breaks at once because the enumeration becomes
        /// invalid after a removal.
        /// </summary>
        private void RemoveServerFromList(string serverRef)
        {
            RemoveAlarmTypes(serverRef);

            foreach (ServerDataTypes tempServer in AlarmManager.ServerList)
            {
                if (tempServer.ServerRef.Equals(serverRef))
                {
                    AlarmManager.ServerList.Remove(tempServer);
                    break;
                }
            }
        }

        /// <summary>
        /// Checks to see if a server already exists exists
        /// </summary>
        /// <param name="serverConnect"></param>
        /// <returns></returns>
        private bool ServerExists(ServerDataTypes serverConnect)
        {
            foreach (ServerDataTypes tempServer in AlarmManager.ServerList)
            {
                // A match on either field counts. A connection that reaches an already listed
                // endpoint under a new reference is therefore not added again.
                if (tempServer.ServerRef.Equals(serverConnect.ServerRef) || tempServer.Endpoint.Equals(serverConnect.Endpoint))
                {
                    /*Is already in the list*/
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the fetched types on the server and adds one entry per type, tagged with the
        /// server's name and reference. RemoveAlarmTypes later matches those entries by reference.
        /// </summary>
        private void AddAlarmTypes(ServerDataTypes server)
        {
            // A failed type request yields an empty list, which adds no entries.
            server.Types = ReadAlarmTypes(server);

            foreach (string type in server.Types)
            {
                this._Dispatcher.Invoke((Action)(() =>
                {
                    AlarmManager.AlarmTypesList.Add(new AlarmType() { ServerName = server.Name, ServerRef = server.ServerRef, Value = type });
                }));
            }
        }

        /// <summary>
        /// Builds a new collection from the entries of other servers and replaces the bound list
        /// with it. The "All" entry, whose ServerRef is empty, survives unless serverRef is empty
        /// too.
        /// </summary>
        private void RemoveAlarmTypes(string serverRef)
        {
            ObservableCollection<AlarmType> tempTypesList = new ObservableCollection<AlarmType>();

            foreach (AlarmType type in AlarmManager.AlarmTypesList)
            {
                if (!type.ServerRef.Equals(serverRef))
                {
                    tempTypesList.Add(type);
                }
            }

            AlarmManager.AlarmTypesList = tempTypesList;
        }
        
        /// <summary>
        /// Adds a new row to the list
        /// </summary>
        /// <param name="alarmEvent">Alarm event</param>
        private void AddAlarmEvent(AlarmEventsType alarmEvent, ServerDataTypes server)
        {
            // Null entries in a server response are skipped.
            if (alarmEvent == null)
            {
                return;
            }

            lock (AlarmManager.AlarmDataIndex)
            {
                /* After system startup alarm events could exist twice
                 * when the system is started before the alarm event server.
                 * Therefore, check for duplicates.
                 */
                if (AlarmManager.AlarmDataIndex.ContainsKey(alarmEvent.ID))
                {
                    // A repeated ID replaces the old point. The old point leaves both the list and
                    // the index before the new one is built, so the Add on the index below finds
                    // no existing key.
                    Logger.Log(string.Format("CommonAlarmViewModel - Alarm event already exists: {0}", alarmEvent.ID), Category.Warn, Priority.Medium);

                    // Remove single alarmpoint, add new item.
                    AlarmManager.AlarmDataList.Remove(AlarmManager.AlarmDataIndex[alarmEvent.ID]);
                    AlarmManager.AlarmDataIndex.Remove(alarmEvent.ID);
                }
            }

            // Priority and state are stored as their text forms for display.
            AlarmEventPointExtended tempPoint = new AlarmEventPointExtended()
                 {
                     Server = server.Name,
                     ServerReference = server.ServerRef,
                     EventID = alarmEvent.ID,
                     SourceID = alarmEvent.SourceID,
                     SourceName = alarmEvent.SourceName,
                     Occurrence = alarmEvent.TimeStampOccurrence,
                     Transition = alarmEvent.TimeStampTransition,
                     Priority = alarmEvent.Priority.ToString(),
                     State = alarmEvent.State.ToString(),
                     Type = alarmEvent.Type,
                     Message = alarmEvent.Message
                 };
            
            // Index and list change under one lock, so a reader of the index sees a point together
            // with its list entry.
            lock (AlarmManager.AlarmDataIndex)
            {
                AlarmManager.AlarmDataIndex.Add(alarmEvent.ID, tempPoint);
                AlarmManager.AlarmDataList.Add(tempPoint);
            }

        }

        /// <summary>
        /// For a known ID the existing point's fields are overwritten in place, keeping the same
        /// object in the list and the index. An unknown ID is added as a new point through
        /// AddAlarmEvent.
        /// </summary>
        private void UpdateAlarmEvent(AlarmEventsType alarmEvent, ServerDataTypes server)
        {
            if (alarmEvent == null)
            {
                return;
            }

            if (AlarmManager.AlarmDataIndex.ContainsKey(alarmEvent.ID))
            {
                // The index is used only for the membership test. The list is scanned in full, and
                // every point with the ID is updated.
                foreach (AlarmEventPointExtended point in AlarmManager.AlarmDataList)
                {
                    if (point.EventID.Equals(alarmEvent.ID))
                    {
                        // update data
                        point.Server = server.Name;
                        point.ServerReference = server.ServerRef;
                        point.SourceID = alarmEvent.SourceID;
                        point.SourceName = alarmEvent.SourceName;
                        point.Occurrence = alarmEvent.TimeStampOccurrence;
                        point.Transition = alarmEvent.TimeStampTransition;
                        point.Priority = alarmEvent.Priority.ToString();
                        point.State = alarmEvent.State.ToString();
                        point.Type = alarmEvent.Type;
                        point.Message = alarmEvent.Message;
                    }
                }
            }
            else
            {
                AddAlarmEvent(alarmEvent, server);
            }
        }

        /// <summary>
        /// Creates the initial alarm list
        /// </summary>
        private void CreateAlarmList(ServerDataTypes server)
        {
            // Called during registration on the worker thread. thisLock keeps this initial read
            // from overlapping polling, refresh or filter reads.
            bool lockTaken = false;

            try
            {
                // Monitor.Enter with lockTaken, plus the finally block, releases the lock exactly
                // when it was acquired, even if a read throws.
                Monitor.Enter(thisLock, ref lockTaken);

                if (server.SupportsAlarmServices && server.IsActive)
                {
                    ReadAllAlarmEvents(server);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(thisLock);
                }
            }
        }

        /// <summary>
        /// Updates the alarm list
        /// </summary>
        private void UpdateAlarmList()
        {
            // Used by the polling thread and by UpdateCommand. It asks each active server only for
            // changes since that server's LastUpdate.
            bool lockTaken = false;

            try
            {
                Monitor.Enter(thisLock, ref lockTaken);

                // thisLock is held across this whole enumeration. That is why code that adds or
                // removes servers takes the same lock first.
                foreach (ServerDataTypes server in AlarmManager.ServerList)
                {
                    if (server.SupportsAlarmServices && server.IsActive)
                    {
                        ReadUpdatedAlarmEvents(server);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(thisLock);
                }
           }
        }

        /// <summary>
        /// Rebuilds the alarm list with the current filter
        /// </summary>
        private void FilterAlarmList()
        {
            // Clears the previous alarm lists
            _Dispatcher.Invoke((Action)(() =>
            {
                // Runs on a task from PerformFilterOperation. It empties the shown alarms and the
                // index on the dispatcher, then rereads every active server with the filter fields
                // the caller has just set.
                AlarmManager.AlarmDataList.Clear();
                AlarmManager.AlarmDataIndex.Clear();
            }));

            bool lockTaken = false;

            try
            {
                Monitor.Enter(thisLock, ref lockTaken);
                // Read all alarm events for all available servers.
                foreach (ServerDataTypes server in AlarmManager.ServerList)
                {
                    if (server.SupportsAlarmServices && server.IsActive)
                    {
                        ReadAllAlarmEvents(server);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(thisLock);
                }
            }
        }

        private void RefreshAlarmTypes()
        {
            // Rebuilds the type list from scratch. Only a fresh "All" entry is kept, then types
            // are requested again for active servers and removed for the others.
            this._Dispatcher.Invoke((Action)(() =>
                {
                    AlarmManager.AlarmTypesList.Clear();
                    AlarmManager.AlarmTypesList.Add(new AlarmType() { ServerName = "All", ServerRef = "", Value = "" });
                }));

            foreach (ServerDataTypes server in AlarmManager.ServerList)
            {
                if (server.SupportsAlarmServices && server.IsActive)
                {
                    this._Dispatcher.Invoke((Action)(() =>
                    {
                        AddAlarmTypes(server);
                    }));
                }
                else
                {
                    this._Dispatcher.Invoke((Action)(() =>
                    {
                        RemoveAlarmTypes(server.ServerRef);
                    }));
                }
            }
        }
     
        /// <summary>
        /// Returns false only for a null list, and the paging loop in ReadAllAlarmEvents stops on
        /// false. Each event is added through its own Invoke, so the reading thread waits until the
        /// dispatcher has applied it.
        /// </summary>
        private bool ProcessAlarmEvents(List<AlarmEventsType> alarmEvents, ServerDataTypes server)
        {
            //process alarm events
            if (alarmEvents == null)
            {
                return false;
            }
            foreach (AlarmEventsType alarmEvent in alarmEvents)
            {
                this._Dispatcher.Invoke((Action)(() =>
                {
                    AddAlarmEvent(alarmEvent, server);
                }));
            }
            return true;
        }

        /// <summary>
        /// Same as ProcessAlarmEvents, but each event is merged through UpdateAlarmEvent, so known
        /// IDs are changed in place.
        /// </summary>
        private bool ProcessUpdatedAlarmEvents(List<AlarmEventsType> alarmEvents, ServerDataTypes server)
        {
            //process alarm events
            if (alarmEvents == null)
            {
                return false;
            }
            foreach (AlarmEventsType alarmEvent in alarmEvents)
            {
                this._Dispatcher.Invoke((Action)(() =>
                {
                    UpdateAlarmEvent(alarmEvent, server);
                }));
            }

            return true;
        }

        /// <summary>
        /// Runs on the UI thread from SaveCommand. A cancelled dialog leaves the name empty, which
        /// leads to the same message box as a bad path.
        /// </summary>
        private void SaveCurrentAlarmsToFile()
        {
            // Configure save file dialog box
            string filename = String.Empty;
            SaveFileDialog dlg = new SaveFileDialog() { DefaultExt = ".xml", Filter = "XML-file (.xml)|*.xml" };
        
            // Show save file dialog box
            if (dlg.ShowDialog() == true)
            {
                filename = dlg.FileName;
            }

            if (!String.IsNullOrEmpty(filename))
            {
                AlarmEventPoints alarmList = new AlarmEventPoints();
                // The shown alarms are converted by AlarmManager and wrapped in AlarmEventPoints,
                // the type handed to XmlSerializer. File.CreateText overwrites an existing file of
                // that name.
                alarmList.alarmsList = AlarmManager.ConvertAlarmDataToList();

                // Serialize the alarm list into an XML file

                XmlSerializer serializer = new XmlSerializer(typeof(AlarmEventPoints));

                // Create the TextWriter for the serializer 
                StreamWriter sw = File.CreateText(filename);

                // Write the serialized information to the file 
                serializer.Serialize(sw, alarmList);

                // Close the file 
                sw.Close();
                
            }
            else
            {
                MessageBox.Show("Wrong filename or path!!", "Information", MessageBoxButton.OK);
            }
        }

        #region Implement command methods

        /// <summary>
        /// Performs closing.
        /// </summary>
        /// <param name="obj">The parameter is not used.</param>
        private void Closing(object obj)
        {
            this.FinalizeModule();
        }

        /// <summary>
        /// Performs filter operation.
        /// </summary>
        /// <param name="obj"></param>
        private void PerformFilterOperation(object obj)
        {
            // The busy state is set here on the UI thread and cleared by the filter task once the
            // reload has finished.
            this.SetApplicationBusyState(true);
            Logger.Log("CommonAlarmViewModel - Filtering", Category.Info, Priority.Medium);
            int priority;

            // Clamping of PriorityFrom: empty or non-numeric text becomes "0", values above 1000
            // become "1000" and negative values become "0". For example "abc" gives "0", "1500"
            // gives "1000" and "-5" gives "0".
            if (string.IsNullOrEmpty(FilterOptions.PriorityFrom) || !int.TryParse(FilterOptions.PriorityFrom, out priority))
            {
                FilterOptions.PriorityFrom = "0";
            }
            else if (int.Parse(FilterOptions.PriorityFrom) > 1000)
            {
                FilterOptions.PriorityFrom = "1000";
            }
            else if (int.Parse(FilterOptions.PriorityFrom) < 0)
            {
                FilterOptions.PriorityFrom = "0";
            }

            // PriorityTo is clamped the same way, except that empty or non-numeric text becomes
            // "1000". Two empty boxes therefore select the full range, 0 to 1000.
            if (string.IsNullOrEmpty(FilterOptions.PriorityTo) || !int.TryParse(FilterOptions.PriorityTo, out priority))
            {
                FilterOptions.PriorityTo = "1000";
            }
            else if (int.Parse(FilterOptions.PriorityTo) > 1000)
            {
                FilterOptions.PriorityTo = "1000";
            }
            else if (int.Parse(FilterOptions.PriorityTo) < 0)
            {
                FilterOptions.PriorityTo = "0";
            }

            // The clamped values go into the fields the read methods use, so later polling passes
            // apply this filter too.
            _PriorityFrom = FilterOptions.PriorityFrom;
            _PriorityTo = FilterOptions.PriorityTo;
            _Types.Clear();
            // Only a selected type with a non-empty Value restricts requests. Selecting the "All"
            // entry, or nothing at all, leaves _Types empty.
            if (AlarmManager.SelectedAlarmType != null && !AlarmManager.SelectedAlarmType.Value.Equals(""))
            {
                _Types.Add(AlarmManager.SelectedAlarmType.Value);
            }


            // The reload runs off the UI thread because each read waits on the network. Its
            // changes to the collections return through the dispatcher.
            Task.Factory.StartNew(() =>
                {
                    FilterAlarmList();


                    this.SetApplicationBusyState(false);
                });
        }

        /// <summary>
        /// Performs acknowledge operation.
        /// </summary>
        /// <param name="obj"></param>
        private void PerformAcknowledgeOperation(object obj)
        {
            Logger.Log("CommonAlarmViewModel - Acknowledging", Category.Info, Priority.Medium);

            // The command parameter is cast to the server reference. A parameter that is not a
            // string throws here, and a null parameter, or a server without the operation, does
            // nothing.
            string serverRef = (string)obj;

            if (serverRef != null && ClientCommunication.IsSupportedOperation(serverRef, "AcknowledgeAlarmEvents"))
            {
                Task.Factory.StartNew(() =>
                    {
                        AcknowledgeAlarmEvent(serverRef);
                    });
            }
            
        }

        private void SaveOperation(object obj)
        {
            Logger.Log("CommonAlarmViewModel - Save alarms", Category.Info, Priority.Medium);
            
            SaveCurrentAlarmsToFile();
        }

        /// <summary>
        /// Runs one update pass on demand. It shares thisLock with the polling thread, so the two
        /// passes never read at the same time.
        /// </summary>
        private void UpdateOperation(object obj)
        {
            Logger.Log("CommonAlarmViewModel - Refresh view", Category.Info, Priority.Medium);

            Task.Factory.StartNew(() =>
                {
                    UpdateAlarmList();
                });
        }

        #endregion

        #region AlarmService methods

        /// <summary>
        /// Reads the alarm types of a server.
        /// </summary>
        private List<string> ReadAlarmTypes(ServerDataTypes server)
        {
            // The status code decides the result: any status other than Success is logged and
            // replaced with an empty list.
            List<string> alarmTypes = new List<string>();

            int status = ClientCommunication.GetAlarmEventTypes(server.ServerRef, out alarmTypes);

            if (status != (int)ResultCodes.Success)
            {
                Logger.Log(string.Format("CommonAlarmViewModel - No alarm types available for server: {0}, {1}", server.ServerRef, status), Category.Exception, Priority.Low);
                alarmTypes = new List<string>();
            }

            return alarmTypes;
        }

        /// <summary>
        /// Reads all alarm events of a server.
        /// </summary>
        private void ReadAllAlarmEvents(ServerDataTypes server)
        {
            bool contNeeded = false;
            AlarmEventsParameter alarmEventParam = new AlarmEventsParameter() { MoreDataRef = null };
            // Int32.Parse relies on the priority fields holding numbers, which the constructor
            // defaults and the clamping in PerformFilterOperation provide.
            AlarmEventsFilter alarmEventFilter = new AlarmEventsFilter() { PriorityFrom = Int32.Parse(this._PriorityFrom), PriorityTo = Int32.Parse(this._PriorityTo), Types = _Types };
            AlarmResponseStatusType responseStatus = null;
            List<AlarmEventsType> alarmList = null;

            int status = ClientCommunication.GetAlarmEvents(server.ServerRef, alarmEventParam, alarmEventFilter, out responseStatus, out alarmList);

            // This is a temporary fix to avoid to show data belonging to the wrong alarm types.
            if (status == (int)ResultCodes.Success && _Types.Count >= 1)
            {
                // With a type filter active, a successful answer is dropped when the requested
                // type is not recorded for this server. The mismatch is logged and reported as a
                // validation issue.
                if (!this.AlarmManager.AlarmTypeExists(server.ServerRef, _Types[0]))
                {
                    Logger.Log(string.Format("CommonAlarmViewModel - GetAlarmEvents failed: Server returns alarm data for an alarm type which the server doesn't known! {0}, {1}", _Types[0], server.ServerRef), Category.Exception, Priority.Low);
                    this.SendValidationIssue(ValidationEventType.ContractConformance, string.Format("Unknown alarm type: {0}", _Types[0]), string.Format("Server {0}({1} returns data for an alarm type which the server doesn't contain.)", server.Name, server.ServerRef));
                    return;
                }
            }

            // A failed call, or a missing status or list, ends the read without changing the shown
            // alarms.
            if (status != (int)ResultCodes.Success || responseStatus == null || alarmList == null)
            {
                Logger.Log("CommonAlarmViewModel - GetAlarmEvents failed: Communication error! " + server.ServerRef, Category.Exception, Priority.Low);
                return;
            }
            else
            {
                foreach (AlarmEventsType alarm in alarmList)
                {
                    // States outside 1 to 3 are logged and reported as validation issues, but
                    // those events are still added below.
                    if (alarm.State < 1 || alarm.State > 3)
                    {
                        Logger.Log(string.Format("CommonAlarmViewModel - ReadAllAlarmEvents: invalid alarm state according to spec: not an active alarm! {0}, {1}", alarm.SourceID, alarm.State), Category.Exception, Priority.Low);
                        this.SendValidationIssue(ValidationEventType.ContractConformance, string.Format("Invalid alarm state: {0}", alarm.State), string.Format(" invalid alarm state according to spec: not an active alarm! {0}, {1}", alarm.SourceID, alarm.State));
                    }
                }
            }

            server.LastUpdate = responseStatus.LastUpdate;

            // If NeedsRefresh is set on the first page, none of its events are added and no
            // further page is requested.
            contNeeded = responseStatus.NeedsRefresh;
            
            if (contNeeded == false && ProcessAlarmEvents(alarmList, server))
            {
                 // Example: a server with three pages sets MoreDataAvailable on pages one and two.
                 // Pages two and three are each fetched with the MoreDataRef of the page before,
                 // and the loop ends when page three reports no more data.
                 while (responseStatus.MoreDataAvailable)
                 {
                     alarmEventParam = new AlarmEventsParameter() { MoreDataRef = responseStatus.MoreDataRef };
                     responseStatus = null;
                     alarmList = null;

                     status = ClientCommunication.GetAlarmEvents(server.ServerRef, alarmEventParam, alarmEventFilter, out responseStatus, out alarmList);

                     if (status != (int)ResultCodes.Success || responseStatus == null || alarmList == null)
                     {
                         Logger.Log("CommonAlarmViewModel - GetAlarmEvents failed: Communication error! " + server.ServerRef, Category.Exception, Priority.Low);
                         return;
                     }

                     server.LastUpdate = responseStatus.LastUpdate;

                     contNeeded = responseStatus.NeedsRefresh;
                    
                     if (contNeeded || ! ProcessAlarmEvents(alarmList, server))
                     {
                         break;
                     }
                 }
            }
        }

        /// <summary>
        /// Reads the updated alarm events of a server.
        /// </summary>
        private void ReadUpdatedAlarmEvents(ServerDataTypes server)
        {
            // Fetches changes since server.LastUpdate and merges them through UpdateAlarmEvent.
            // Paging works as in ReadAllAlarmEvents, except that later pages carry the previous
            // response's LastUpdate and no filter.
            bool contNeeded = false;
            UpdatedAlarmEventsParameter alarmEventParam = new UpdatedAlarmEventsParameter() { LastUpdate = server.LastUpdate, MoreDataRef = null };
            AlarmEventsFilter alarmEventFilter = new AlarmEventsFilter() { PriorityFrom = Int32.Parse(this._PriorityFrom), PriorityTo = Int32.Parse(this._PriorityTo), Types = _Types };
            AlarmResponseStatusType responseStatus = null;
            List<AlarmEventsType> alarmList = null;

            int status = ClientCommunication.GetUpdatedAlarmEvents(server.ServerRef, alarmEventParam, alarmEventFilter, out responseStatus, out alarmList);

            if (status != (int)ResultCodes.Success || responseStatus == null || alarmList == null)
            {
                Logger.Log("CommonAlarmViewModel - GetAlarmEvents failed: Communication error! " + server.ServerRef, Category.Exception, Priority.Low);
                return;
            }

            contNeeded = responseStatus.NeedsRefresh;

            server.LastUpdate = responseStatus.LastUpdate;
            if (contNeeded == false && ProcessUpdatedAlarmEvents(alarmList, server))
            {
                while (responseStatus.MoreDataAvailable)
                {
                    alarmEventParam = new UpdatedAlarmEventsParameter() { LastUpdate = responseStatus.LastUpdate, MoreDataRef = responseStatus.MoreDataRef };
                    // Only the first request of an update read carries the filter; follow-up pages
                    // pass null.
                    AlarmEventsFilter emptyFilter = null;
                    responseStatus = null;
                    alarmList = null;

                    status = ClientCommunication.GetUpdatedAlarmEvents(server.ServerRef, alarmEventParam, emptyFilter, out responseStatus, out alarmList);

                    if (status != (int)ResultCodes.Success || responseStatus == null || alarmList == null)
                    {
                        Logger.Log("CommonAlarmViewModel - GetAlarmEvents failed: Communication error! " + server.ServerRef, Category.Exception, Priority.Low);
                        return;
                    }

                    contNeeded = responseStatus.NeedsRefresh;

                    server.LastUpdate = responseStatus.LastUpdate;
                    if (contNeeded || !ProcessUpdatedAlarmEvents(alarmList, server))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends one acknowledge request for the alarm currently selected in AlarmManager.
        /// </summary>
        private void AcknowledgeAlarmEvent(string serverRef)
        {
            Logger.Log("CommonAlarmViewModel - AcknowledgeAlarmEvent", Category.Warn, Priority.Medium);

            // The event id is the selected alarm's key in the index: its properties belong to the UI thread
            List<string> alarmIds = new List<string>();
            // The index lock keeps AddAlarmEvent from changing the dictionary during this
            // enumeration. Entries are matched by reference to the selected point, so with nothing
            // selected the ID list stays empty.
            lock (AlarmManager.AlarmDataIndex)
            {
                foreach (KeyValuePair<string, AlarmEventPointExtended> entry in AlarmManager.AlarmDataIndex)
                {
                    if (entry.Value == AlarmManager.SelectedAlarmData)
                    {
                        alarmIds.Add(entry.Key);
                    }
                }
            }

            List<ResultType> results;
            int status = ClientCommunication.AcknowledgeAlarmEvent(serverRef, alarmIds, out results);
            // Each per-event result is logged first. A non-success overall status is then logged
            // separately as an exception entry.
            foreach (ResultType result in results)
            {
                Logger.Log(string.Format("CommonAlarmViewModel - Acknowledge alarm event {0}: {1} {2}", result.Id, result.Success ? "acknowledged" : "failed", result.Message), Category.Info, Priority.Medium);
            }
            if (status != (int)ResultCodes.Success)
            {
                Logger.Log(string.Format("CommonAlarmViewModel - AcknowledgeAlarmEvent failed: {0}, {1}", serverRef, status), Category.Exception, Priority.Low);
            }
        }

        #endregion

        #region Server registration

        /// <summary>
        /// Handles the DoWork event of the worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void worker_DoRegistration(object sender, DoWorkEventArgs e)
        {
            // Handles a single reference per run. An empty queue makes the run do nothing, and the
            // completion handler still runs afterwards.
            string connectRef;
            if (_RegisterServerQueue.TryDequeue(out connectRef))
            {
                RegisterServer(connectRef);
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void worker_RegistrationComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Restarting while references remain turns the worker into a loop that drains the
            // queue one registration at a time.
            if (_RegisterServerQueue.Count > 0)
            {
                _BgWorker.RunWorkerAsync();
            }

            // The first completed run starts polling. While UpdatingThread is set, later runs do
            // not start a second thread.
            if (UpdatingThread == null)
            {
                StartAutoUpdating();
            }
        }


        #endregion

        #region Updating

        private void StartAutoUpdating()
        {
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // StopAutoUpdating ends it.
            UpdatingThread = new Thread(UpdatingLoop);
            UpdatingThread.Start();
        }

        private void StopAutoUpdating()
        {
            // Running is cleared first so the loop condition fails as well. A thread that has
            // already stopped is not aborted.
            Running = false;
            if (UpdatingThread != null && UpdatingThread.ThreadState != ThreadState.Stopped)
            {
                UpdatingThread.Abort();
            }
            UpdatingThread = null;
        }

        private void UpdatingLoop()
        {
            Running = true;
            // Each pass sleeps and then updates, so passes start about ten seconds apart plus the
            // time the previous pass took.
            while (Running)
            {
                Thread.Sleep(UpdatingTime);
                UpdateAlarmList();
            }
        }

        #endregion


        #region Events

        /// <summary>
        /// Handles the new connection event.
        /// </summary>
        /// <param name="obj">The event argument.</param>
        private void ConnectEventHandler(ServerInstanceBase obj)
        {
            Logger.Log("CommonAlarmViewModel - Receives new connection event: " + obj, Category.Info, Priority.Medium);

            // The reference is queued rather than registered here, so the network reads stay on
            // the worker thread.
            _RegisterServerQueue.Enqueue(obj.ConnReference);

            // a busy worker takes the reference up when it completes
            if (!_BgWorker.IsBusy)
            {
                // If the worker is busy, its completion handler sees the non-empty queue and
                // starts the next run itself.
                _BgWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Handles the disconnect event.
        /// </summary>
        /// <param name="obj">The event argument.</param>
        private void DisconnectEventHandler(string obj)
        {
            Logger.Log("CommonAlarmViewModel - Receives disconnect event: " + obj, Category.Info, Priority.Medium);

            // Removal happens synchronously on the UI thread that delivered the event.
            UnregisterServer(obj);
        }

        #endregion

        #region Module handling

        /// <summary>
        /// Returns true if this instance is the target for the navigation request.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>True if navigation is possible.</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The same view model instance serves every navigation request.
            return true;
        }

        /// <summary>
        /// Called when the implementer is being navigated away from.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Remove the alarm menu from the menu bar

            IRegion menuBarRegion = RegionManager.Regions["MenuBarRegion"];
            // The menu is looked up by the type name it was added under in OnNavigatedTo, so only
            // that view is removed.
            object alarmMenu = menuBarRegion.GetView(typeof(CommonAlarmMenuView).Name);
            Logger.Log("CommonAlarmViewModel - Remove Menu Bar", Category.Info, Priority.Medium);
            if (alarmMenu != null)
            {
                menuBarRegion.Remove(alarmMenu);
            }
        }

        /// <summary>
        /// Called when the implementer has been navigated to.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Add the alarm menu to the menu bar

            IRegion menuBarRegion = RegionManager.Regions["MenuBarRegion"];
            object alarmMenu = menuBarRegion.GetView(typeof(CommonAlarmMenuView).Name);
            // Adding only when no view of that name exists keeps repeated navigation from adding a
            // second menu.
            if (alarmMenu == null)
            {
                Logger.Log("CommonAlarmViewModel - Add Menu Bar", Category.Info, Priority.Medium);
                // The menu view comes from the service locator and is registered under its type
                // name, the key both navigation methods look up.
                menuBarRegion.Add(ServiceLocator.Current.GetInstance<CommonAlarmMenuView>(), typeof(CommonAlarmMenuView).Name);
            }
        }

        #endregion

    }
}
