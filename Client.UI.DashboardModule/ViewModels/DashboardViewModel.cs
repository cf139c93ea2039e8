using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;

using Client.Infrastructure;
using Client.Infrastructure.Constants;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Client.Infrastructure.Converter;

using CommonTypes.DataExchange;

using Client.UI.DashboardModule.Model;
using Client.UI.DashboardModule.Controls;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Practices.Prism.Commands;

namespace Client.UI.DashboardModule.ViewModels
{
    [Export]
    public class DashboardViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Milliseconds. This is both the update period and the time StopAutoUpdating waits before
        /// aborting.
        /// </summary>
        private const int _updateInterval = 1000;
        private readonly IClientCommunication ClientCommunication;
        readonly IRegionManager _RegionManager;
        readonly ILoggerFacade _logger;
        private TileList _tileList;

        /// <summary>
        /// Static and only ever incremented, so tile ids are never reused and RemoveTile matches at
        /// most one tile.
        /// </summary>
        private static int valID = 0;
        public DelegateCommand<object> ClosingCommand { get; set; }
        private readonly Dispatcher _Dispatcher;

        private Thread UpdatingThread = null;
        private bool Running;

        object thisLock = new object();

        /// <summary>
        /// Public member to access the TileList
        /// </summary>
        public TileList TileList
        {
            get { return this._tileList; }

            private set 
            {
                this._tileList = value; 
            }
        }
       
        /// <summary>
        /// This ImportingContructor creates a new instance of the DashboardViewModel and registers for some events.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="regions"></param>
        /// <param name="services"></param>
        /// <param name="events"></param>
        [ImportingConstructor]
        public DashboardViewModel(ILoggerFacade logger, IRegionManager regions, IClientCommunication services, IEventAggregator events, IServerManager serverManager) 
            : base(logger, events) //Default CTor, sets base.Logger and base.EventAggregator
        {
            //Save reference to dependencies
            this.ClientCommunication = services;            
            
            base.Logger.Log("DashboardModule - ViewModel Initialize", Category.Info, Priority.Medium);
            this._RegionManager = regions;
            this._logger = logger;
            // Captures the dispatcher of the creating thread. This must be the UI thread, because
            // tile updates are marshalled through it.
            _Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            
            this._tileList = new TileList();

            //Register to listen to events of module interest.            
            base.EventAggregator.GetEvent<ConnectEvent>().Subscribe(ConnectEventHandler);
            base.EventAggregator.GetEvent<DisconnectEvent>().Subscribe(DisconnectEventHandler);
            base.EventAggregator.GetEvent<AddToDashboardEvent>().Subscribe(NewItemEventHandler);

            ClosingCommand = new DelegateCommand<object>(Closing);
            // Hooks into the application exit command so the update thread is stopped on exit.
            ApplicationCommands.ExitCommand.RegisterCommand(ClosingCommand);
            // Updating starts here, before any navigation. Later calls are ignored while the
            // thread is alive.
            StartAutoUpdating();
        }

        ///////////////////////////////////////////////
        // Event handler
        private void ConnectEventHandler(ServerInstanceBase obj)
        {
            base.Logger.Log("DashboardModule - Receives new connection event", Category.Info, Priority.Medium);
        }

        private void DisconnectEventHandler(string obj)
        {
            base.Logger.Log("DashboardModule - Receives disconnect event", Category.Info, Priority.Medium);
        }

        private void NewItemEventHandler(DashboardEvent obj)
        {
            base.Logger.Log("DashboardModule - Receives new item event", Category.Info, Priority.Medium);
            // The loop is stopped around the change and restarted afterwards. Stopping blocks this
            // caller for at least one update interval.
            StopAutoUpdating();
            TileList.ValueItemTiles.Add(
                new ValueItemTile(valID++, new ItemData()
                                    {
                                        Name = obj.Item.Name,
                                        ItemId = obj.Item.Id,
                                        Server = obj.ServerName,
                                        ServerRef = obj.ServerID,
                                        Type = obj.Item.Type,
                                        Unit = obj.Item.Unit,
                                        Description = obj.Item.Description,
                                        Value = "2"
                                    }));
            StartAutoUpdating();
        }

        //////////////////////////////
        // Navigation methods
        //////////////////////////////
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // One instance is reused for every navigation request to this view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            IRegion region = _RegionManager.Regions["MenuBarRegion"];

            object isAdded = region.GetView("DashboardMenuView");

            _logger.Log("Dashboard - RemoveMenuBar", Category.Info, Priority.Medium);
            // Updating pauses while the dashboard is not shown and resumes in OnNavigatedTo.
            StopAutoUpdating();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            IRegion region = _RegionManager.Regions["MenuBarRegion"];

            object isAdded = region.GetView("DashboardMenuView");

            if (isAdded == null)
            {
                _logger.Log("Dashboard AddMenuBar", Category.Info, Priority.Medium);
            }

            StartAutoUpdating();
        }

        /// <summary>
        /// Starts updating values in a new thread by regularly calling UpdateValueItems(), unless one runs already
        /// </summary>
        private void StartAutoUpdating()
        {
            // Only one update thread may run at a time.
            if (this.UpdatingThread != null && this.UpdatingThread.IsAlive)
            {
                return;
            }
            this.UpdatingThread = new Thread(new ThreadStart(UpdatingLoop));
            this.UpdatingThread.Start();       
        }

        /// <summary>
        /// Stops AutoUpdating by aborting the UpdatingThread
        /// </summary>
        private void StopAutoUpdating()
        {
            // Clearing Running ends the loop after its current pass. The sleep gives that pass
            // time to finish, and Abort covers a pass still running after the wait.
            this.Running = false;
            Thread.Sleep(DashboardViewModel._updateInterval);
           
            if (this.UpdatingThread != null && this.UpdatingThread.ThreadState != ThreadState.Stopped)
            {
                this.UpdatingThread.Abort();
            }

            this.UpdatingThread = null;
        }

        private void UpdatingLoop()
        {
            this.Running = true;
            while (Running)
            {
                // Each pass sleeps first, so the first values appear one interval after starting.
                Thread.Sleep(DashboardViewModel._updateInterval);
                UpdateValueItems();
            }
        }

        /// <summary>
        /// Iterates over each item in the .ValueItemTiles and updates the values.
        /// </summary>
        private void UpdateValueItems()
        {
            // Keeps two update passes from overlapping.
            lock (thisLock)
            {
                List<string> ids = new List<string>();
                List<ValueTypeStateful> vts = new List<ValueTypeStateful>();
                List<ErrorResultType> res = new List<ErrorResultType>();
                string serverRef = "";
                int ret = 0;

                // Iterates a copy, so tiles added or removed during a pass do not break the
                // enumeration. A tile removed meanwhile may still get one update.
                foreach (ValueItemTile item in new List<ValueItemTile>(this.TileList.ValueItemTiles))
                {                    
                    // Each tile is fetched in its own call inside its own try, so a failing tile
                    // does not stop the others.
                    try
                    {
                        ids.Clear(); vts.Clear(); res.Clear();

                        ids.Add(item.Item.ItemId);
                        serverRef = item.Item.ServerRef;
                        ret = this.ClientCommunication.GetValues(serverRef, ids, out vts, out res);

                        // On a status other than Good, the tile keeps its last shown value.
                        if (ret != (int)StatusCodes.Good)
                        {
                            this._logger.Log(string.Format("Dashboard - Communication Status: {0}", (StatusCodes)ret), Category.Warn, Priority.Medium);
                        }
                        else
                        {
                            // Invoke blocks this worker until the UI thread has applied the
                            // update, because tiles are bound to the UI. Only one id was
                            // requested, so vts[0] is the only value.
                            this._Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate()
                                {
                                    //update gui
                                    string status = ValueItemStateConverter.Convert(vts[0].State);
                                    item.SetDynamicContent(vts[0].Value, status);
                                }
                            ));
                        }
                        

                    }
                    catch (Exception e)
                    {
                        // This also runs for the ThreadAbortException raised by StopAutoUpdating.
                        // The runtime rethrows that exception after this block, so the loop still
                        // ends.
                        this._logger.Log(string.Format("Dashboard - {0}", e.Message), Category.Exception, Priority.Medium);
                    }
                }
            }
        }

        void Closing(object obj)
        {
            // Delays application exit by at least one update interval.
            StopAutoUpdating();
        }

        /// <summary>
        /// An unknown id leaves the list unchanged and does not restart updating.
        /// </summary>
        public void RemoveTile(int tileID)
        {
            //get Tile
            ValueItemTile objToRemove = null;
            foreach (ValueItemTile i in this.TileList.ValueItemTiles)
            {
                if (i.TileId == tileID)
                {
                    objToRemove = i;
                    break;
                }
            }

            if (objToRemove != null)
            {
                StopAutoUpdating();
                this.TileList.ValueItemTiles.Remove(objToRemove);
                StartAutoUpdating();
            }
        }
    }
}
