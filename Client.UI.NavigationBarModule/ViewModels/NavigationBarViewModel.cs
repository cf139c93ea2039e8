/*
 * Drives the navigation bar: it keeps one entry per connected server, moves the content area to a
 * server's view, and turns a close request into a disconnect event. ConnectEvent and
 * DisconnectEvent arrive on the UI thread and add or remove entries in the manager's list. Each
 * added entry gets a close command bound to ClosingInstance, which publishes DisconnectEvent, so
 * the removal comes back through DisconnectEventHandler. Selecting an entry in the view calls
 * OpenServerInstanceView.
 */
using System;
using System.Collections.Generic;
using Client.Infrastructure;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;
using Client.UI.NavigationBarModule.Models;
using Client.Infrastructure.Services;
using Client.UI.NavigationBarModule.Model;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism;
using Client.Infrastructure.DataModel;

namespace Client.UI.NavigationBarModule.ViewModels
{
    [Export]
    public class NavigationBarViewModel : ViewModelBase
    {
        private readonly IRegionManager RegionManager;

        #region Bind Server Instances
        public DelegateCommand<object> CloseInstanceCommand { get; set; }

        private ServerNavigationManager _ServerNavigationBarManager =
            new ServerNavigationManager();

        public ServerNavigationManager ServerNavigationBarManager
        {
            get { return _ServerNavigationBarManager; }
            set { _ServerNavigationBarManager = value; OnPropertyChanged("ServerNavigationBarManager"); }
        }

        private ServerInstanceData _SelectedServer;
        public ServerInstanceData SelectedServer
        {
            get { return _SelectedServer; }
            set { _SelectedServer = value; }
        }
        #endregion

        #region Constructor
        [ImportingConstructor]
        public NavigationBarViewModel(
            ILoggerFacade logger,
            IEventAggregator events,
            IRegionManager regions):
            base(logger, events)
        {
            Logger.Log("NavigationBar - Initialize", Category.Info, Priority.Medium);
            RegionManager = regions;
            // UIThread delivery is needed because both handlers change a collection that the view
            // is bound to.
            events.GetEvent<ConnectEvent>().
                                 Subscribe(ConnectEventHandler, ThreadOption.UIThread);
            events.GetEvent<DisconnectEvent>().
                                 Subscribe(DisconnectEventHandler, ThreadOption.UIThread);
        }
        #endregion Constructor

        #region Action Handler

        /// <summary>
        /// Builds a relative URI such as ServerInstanceView?ServerID=srv1 for the reference srv1
        /// and asks Prism to navigate ContentRegion there. The outcome arrives later in
        /// NavigationCompleted.
        /// </summary>
        public void OpenServerInstanceView(ServerInstanceBase server)
        {
            Logger.Log(string.Format("NavigationBar - Navigate to {0}, {1}",
                       server.ConnReference, server.ServerName), Category.Info, Priority.Medium);
            UriQuery query = new UriQuery();
            query.Add("ServerID", server.ConnReference);
            RegionManager.RequestNavigate("ContentRegion", new Uri("ServerInstanceView" + query, UriKind.Relative), NavigationCompleted);
        }

        private void NavigationCompleted(NavigationResult obj)
        {
            // Only a true result with no exception counts as success. A false or null result is
            // logged as a warning even when Error is null.
            if (obj.Result == true && obj.Error == null)
            {
                Logger.Log(string.Format("NavigationBar - Navigation to complete: {0} ",
                           obj.Context.Uri), Category.Info, Priority.Medium);
            }
            else
            {
                // Both messages fall back to empty strings, so the warning can still be formatted
                // when Error or its inner exception is missing.
                string errorMessage = obj.Error != null ? obj.Error.Message : string.Empty;
                string innerMessage = obj.Error != null && obj.Error.InnerException != null
                    ? obj.Error.InnerException.Message : string.Empty;
                Logger.Log(string.Format("NavigationBar - Navigation to failed: {0}\n\t{1}\n\t{2}",
                    obj.Context.Uri, errorMessage, innerMessage), Category.Warn, Priority.High);
            }
        }

        #endregion Action Handler

        #region Commands

        /// <summary>
        /// The command parameter must be the connection reference as a string. Null or any other
        /// type ends in a caution status instead of a disconnect.
        /// </summary>
        private void ClosingInstance(object obj)
        {
            
            string connectRef = obj as string;

            if (connectRef != null)
            {
                Logger.Log(string.Format("NavigationBar - Publish disconnect event: {0} ",
                           connectRef), Category.Info, Priority.Medium);

                // The entry is not removed here. Removal happens when this view model receives the
                // DisconnectEvent it has just published.
                EventAggregator.GetEvent<DisconnectEvent>().Publish( connectRef );
            }
            else
            {
                Logger.Log("NavigationBar - Can't disconnect. No server reference.", Category.Info, Priority.Medium);
                SendStatus(StatusEventType.Caution, "Couldn't disconnect. No server ID!");
            }
        }
        #endregion Commands

        #region EventHandler

        private void ConnectEventHandler(ServerInstanceBase param)
        {
            Logger.Log("NavigationBar - Receives new connection event", Category.Info, Priority.Medium);
            // An entry counts as a duplicate if either the reference or the server name matches. A
            // second connection to the same server name under a new reference is therefore
            // refused.
            foreach (ServerInstanceBase Entry in ServerNavigationBarManager.NavigationBarList)
            {
                if( Entry.ConnReference.Equals( param.ConnReference ) ||
                    Entry.ServerName.Equals( param.ServerName ) )
                {
                    Logger.Log( string.Format("NavigationBar - Server is already connected! {0}, {1}",
                                param.ConnReference, param.ServerName), Category.Warn, Priority.Medium );
                    return;
                }
            }

            // The new entry copies only the reference and the name from the event payload, and
            // gets a close command wired to ClosingInstance.
            ServerNavigationBarManager.NavigationBarList.Add(
                new ServerInstanceData() { ConnReference = param.ConnReference, 
                                           ServerName = param.ServerName,
                                           CloseInstanceCommand = new DelegateCommand<object>(ClosingInstance) } );
        }

        private void DisconnectEventHandler(string param)
        {
            Logger.Log("NavigationBar - Receives disconnect event", Category.Info, Priority.Medium);
            // Returning right after Remove stops the foreach from going on over the changed
            // collection, so only the first matching entry is removed.
            foreach (ServerInstanceData Entry in ServerNavigationBarManager.NavigationBarList)
            {
                if (Entry.ConnReference.Equals(param))
                {
                    ServerNavigationBarManager.NavigationBarList.Remove(Entry);
                    return;
                }
            }
        }

        #endregion
    }
}
