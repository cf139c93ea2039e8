/*
 * Keeps the set of open connections, keyed by connection reference, and keeps the rest of the
 * client in step with it through Prism events. SetConnection stores a Connection and publishes
 * ConnectEvent with a ServerInstanceBase built from the connection's reference and profile name.
 * Removal always goes through DisconnectEvent. RemoveConnection and RemoveAllConnections only
 * publish that event, and the handler subscribed in the constructor disconnects through the
 * communication service and drops the dictionary entry. The lookup methods read the dictionary
 * directly and throw for references it does not hold.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Client.UI.ServerManagerModule.Resources;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Client.Infrastructure.Constants;


namespace Client.UI.ServerManagerModule
{
    /// <summary>
    /// Keeps track of servers we have opened, and active data flow connections.
    /// ServerInstances are *display* elements representing a server.
    /// </summary>
    [Export(typeof(IServerManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ServerManager : IServerManager
    {
        private readonly ILoggerFacade Logger;

        /// <summary>
        /// Client services to call, SOAP or REST
        /// </summary>
        private readonly IClientCommunication Services;

        /// <summary>
        /// Interface for publish subscribe event communication
        /// </summary>
        private readonly IEventAggregator EventAggregator;

        /// <summary>
        /// The region manger to navigate using prism regions
        /// </summary>
        private IRegionManager RegionManager;

        /// <summary>
        /// List of all active connections to servers
        /// </summary>
        private Dictionary<string, Connection> _ConnectionList = new Dictionary<string, Connection>();


        #region DI Constructor

        /// <summary>
        /// MEF supplies the services here. The subscription made in this constructor is what
        /// actually performs disconnects, so it must exist before any DisconnectEvent is published.
        /// </summary>
        [ImportingConstructor]
        public ServerManager(ILoggerFacade logger,
                             IClientCommunication services,
                             IEventAggregator events,
                             IRegionManager regions)
        {
            Logger = logger;
            Services = services;
            EventAggregator = events;
            RegionManager = regions;

            EventAggregator.GetEvent<DisconnectEvent>().Subscribe(DisconnectHandler);
        }

        #endregion

        /// <summary>
        /// Runs for every DisconnectEvent, whoever publishes it. The entry is removed even when the
        /// service reports failure, which is only logged as a warning. Dictionary.Remove returns
        /// false rather than throwing for a reference that is not held.
        /// </summary>
        private void DisconnectHandler(string connectRef)
        {
            int opRes = Services.Disconnect(connectRef);

            if (opRes != (int)StatusCodes.Good)
            {
                Logger.Log(String.Format("ServerManager - Disconnect failed: {0}",connectRef), Category.Warn, Priority.High);
            }

            _ConnectionList.Remove(connectRef);
        }

        public void SetConnection(Connection connection)
        {
            Logger.Log(String.Format("ServerManager - Set new connection: {0}",connection.ConnectRef), Category.Info, Priority.Medium);

            // Dictionary.Add throws ArgumentException if this reference is already held, and in
            // that case no ConnectEvent is published.
            _ConnectionList.Add(connection.ConnectRef, connection);
            
            ServerInstanceBase serverinfo = new ServerInstanceBase { ConnReference = connection.ConnectRef, ServerName = connection.ProfileName };
            
            EventAggregator
                .GetEvent<ConnectEvent>()
                .Publish(serverinfo);
        }

        /// <summary>
        /// The entry is removed by DisconnectHandler when the event is delivered, not in this
        /// method.
        /// </summary>
        public void RemoveConnection(string connectRef)
        {
            EventAggregator
                .GetEvent<DisconnectEvent>()              
                .Publish(connectRef);

            Logger.Log(String.Format("ServerManager - Disconnect Successful: {0}", connectRef), Category.Info, Priority.Low);
        }

        /// <summary>
        /// Closes all server connections and removes all server view models
        /// </summary>
        public void RemoveAllConnections()
        {
            // The keys are copied first because, with Prism's default publisher-thread
            // subscription, DisconnectHandler runs inside each Publish and removes entries.
            // Enumerating the live key collection would then throw InvalidOperationException.
            List<string> refs = new List<string>(_ConnectionList.Keys);

            foreach (string key in refs)
            {
                EventAggregator.GetEvent<DisconnectEvent>().Publish(key);
            }

            Logger.Log("ServerManager - Disconnect All successful", Category.Info, Priority.Low);
        }


        /// <summary>
        /// For ribbon menu option list
        /// </summary>
        /// <returns></returns>
        public List<string> GetOpenConnections()
        {
            // Returns a new list, so callers can change it without touching the tracked
            // connections.
            List<string> openConnections = new List<string>();

            foreach (var con in _ConnectionList.Keys)
            {
                openConnections.Add(con);
            }

            return openConnections;
        }

        public Connection GetConnection(string connectReference)
        {
            // Throws KeyNotFoundException for a reference that is not held.
            return _ConnectionList[connectReference];
        }

        public ConnectionInfo GetServerInfo(string connectReference)
        {
            // Copies four fields of the stored Connection into a new ConnectionInfo. An unknown
            // reference throws KeyNotFoundException at the first lookup.
            return new ConnectionInfo()
                       {
                           ConnectRef = _ConnectionList[connectReference].ConnectRef,
                           ProfileName = _ConnectionList[connectReference].ProfileName,
                           ServerInfo = _ConnectionList[connectReference].ServerInfo,
                           EventConfig = _ConnectionList[connectReference].EventConfig

                       };
        }
    }
}
