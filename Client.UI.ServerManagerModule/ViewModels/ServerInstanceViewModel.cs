/*
 * View model of the server browser view. Navigation brings the connect reference as the ServerID
 * parameter, which is stored and used for every later request. On arrival the root container is
 * read by asking for an empty id, and its sub-containers and value items fill the two observable
 * collections the view binds to. Opening a sub-container replaces both collections. Adding a value
 * item to the dashboard publishes it, with the server's profile name, through the event
 * aggregator.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Client.Infrastructure;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using CommonTypes.DataExchange;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Client.Infrastructure.Constants;

namespace Client.UI.ServerManagerModule.ViewModels
{
    /// <summary>
    /// Browses a connected server: the sub-containers and value items of a container, from the root on.
    /// </summary>
    [Export]
    public class ServerInstanceViewModel : ViewModelBase, INavigationAware
    {
        #region Members

        private readonly IClientCommunication Services;
        private readonly IServerManager ServerManager;
        /// <summary>
        /// Connect reference of the browsed server, set only in OnNavigatedTo. Both commands rely
        /// on it being set.
        /// </summary>
        private string _ServerID;

        #endregion

        #region Properties

        public DelegateCommand<object> OpenContainerCommand { get; private set; }
        public DelegateCommand<object> AddToDashboardCommand { get; private set; }

        public ObservableCollection<ContainerItemSimpleType> Containers { get; private set; }
        public ObservableCollection<ValueItemTypeBase> ValueItems { get; private set; }

        private string _ServerName;
        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName = value; OnPropertyChanged("ServerName"); }
        }

        #endregion

        #region Ctor

        [ImportingConstructor]
        public ServerInstanceViewModel(ILoggerFacade logger, IEventAggregator events, IClientCommunication services, IServerManager serverManager)
            : base(logger, events)
        {
            Services = services;
            ServerManager = serverManager;
            Containers = new ObservableCollection<ContainerItemSimpleType>();
            ValueItems = new ObservableCollection<ValueItemTypeBase>();
            // Both commands take the bound item as object and cast it in their handlers.
            OpenContainerCommand = new DelegateCommand<object>(OpenContainer);
            AddToDashboardCommand = new DelegateCommand<object>(AddToDashboard);
        }

        #endregion

        #region Methods

        private void OpenContainer(object containerId)
        {
            List<ContainerItemType> containers;
            List<ErrorResultType> errors;
            // A null id is sent as the empty string, the same id OnNavigatedTo uses for the root.
            int status = Services.GetContainerItems(_ServerID, new List<string> { (string)containerId ?? string.Empty }, out containers, out errors);
            // Both lists are cleared before the result is checked, so a failed read leaves the
            // view empty instead of showing the previous container.
            Containers.Clear();
            ValueItems.Clear();
            // Exactly one container is expected for the one requested id. Anything else is logged
            // with the state text and shown as a warning.
            if (status != (int)StatusCodes.Good || containers.Count != 1)
            {
                Logger.Log(string.Format("ServerInstance - Cannot read container {0}: {1}", containerId, StatusCode.GetStatusCodeString(status)), Category.Warn, Priority.High);
                SendStatus(StatusEventType.Warning, string.Format("Cannot read container {0}", containerId));
                return;
            }

            containers[0].Items.ContainerItems.ForEach(Containers.Add);
            containers[0].Items.ValueItems.ForEach(ValueItems.Add);
        }

        private void AddToDashboard(object item)
        {
            // The item must be a ValueItemTypeBase, or the cast throws.
            Logger.Log(string.Format("ServerInstance - Add to dashboard: {0}", ((ValueItemTypeBase)item).Id), Category.Info, Priority.Medium);
            EventAggregator.GetEvent<AddToDashboardEvent>().Publish(new DashboardEvent
            {
                Item = (ValueItemTypeBase)item,
                ServerName = ServerManager.GetServerInfo(_ServerID).ProfileName,
                ServerID = _ServerID
            });
        }

        #endregion

        #region INavigationAware Members

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _ServerID = navigationContext.Parameters["ServerID"];
            ServerName = ServerManager.GetServerInfo(_ServerID).ProfileName;
            OpenContainer(string.Empty);
        }

        #endregion
    }
}
