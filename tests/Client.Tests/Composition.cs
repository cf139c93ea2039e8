using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Net;
using System.ServiceModel.Channels;
using Client.Communication.Rest.Services;
using Client.Communication.Soap.Services;
using Client.Infrastructure.Services;
using Client.UI.ServerManagerModule;
using Client.UI.ServerManagerModule.Services;
using CommonTypes.DataExchange;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using EwsServer;

namespace Client.Tests
{
    /// <summary>Keeps what is logged.</summary>
    public class ListLogger : ILoggerFacade
    {
        /// <summary>
        /// Public so tests can reach it, but Log and Logged lock on the list itself, so readers on
        /// other threads should go through Logged.
        /// </summary>
        public readonly List<string> Entries = new List<string>();

        public void Log(string message, Category category, Priority priority)
        {
            lock (Entries) Entries.Add(message);
        }

        /// <summary>A copy of the entries, safe while other threads still log.</summary>
        public List<string> Logged()
        {
            lock (Entries) return new List<string>(Entries);
        }
    }

    /// <summary>The real communication parts and the server manager, composed with MEF as the shell composes them.</summary>
    public class Composition
    {
        public readonly CompositionContainer Container;
        public readonly ListLogger Logger = new ListLogger();
        public readonly EventAggregator Events = new EventAggregator();

        public Composition(params Type[] parts)
        {
            // The four fixed parts come first and the test's parts are appended; everything is
            // resolved from this one TypeCatalog, so a type not listed here or exported below
            // cannot be imported.
            List<Type> types = new List<Type> { typeof(ClientCommunication), typeof(SoapCommunication), typeof(RestCommunication), typeof(ServerManager) };
            types.AddRange(parts);
            Container = new CompositionContainer(new TypeCatalog(types));
            // Logger, events and a new RegionManager are given as instances, so every part
            // importing them shares the objects this class exposes.
            Container.ComposeExportedValue<ILoggerFacade>(Logger);
            Container.ComposeExportedValue<IEventAggregator>(Events);
            Container.ComposeExportedValue<IRegionManager>(new RegionManager());
        }

        public IClientCommunication Communication
        {
            // Resolved from the container on each read.
            get { return Container.GetExportedValue<IClientCommunication>(); }
        }

        public static EwsSecurity Security(string username, string password)
        {
            // A null username selects anonymous authentication; any other username selects Basic
            // with these credentials.
            return new EwsSecurity { AuthenticationScheme = username == null ? AuthenticationSchemes.Anonymous : AuthenticationSchemes.Basic, Username = username, Password = password };
        }

        public static EwsBindingConfig Binding(ProtocolType protocol, MessageVersion version)
        {
            // Fixed test binding: 65536-byte buffer and message limits, a 524288-byte buffer pool,
            // every timeout and the block loading size set to 10, and anonymous authentication on
            // the binding itself.
            return new EwsBindingConfig
            {
                MessageVersion = version, Protocol = protocol, AllowCookies = true, AuthenticationScheme = AuthenticationSchemes.Anonymous,
                MaxBufferPoolSize = 524288, MaxBufferSize = 65536, MaxReceivedMessageSize = 65536,
                OpenTimeout = 10, ReceiveTimeout = 10, SendTimeout = 10, CloseTimeout = 10, BlockLoadingSize = 10
            };
        }

        /// <summary>Connects over SOAP 1.2, or REST, as ConnectViewModel does; asserts success.</summary>
        public string Connect(string address, ProtocolType protocol)
        {
            string connectRef;
            // SOAP gets message version Soap12 and REST gets MessageVersion.None; content is
            // processed strictly, with namespaces checked.
            int state = Communication.ConnectEx(address, Security(null, null), Binding(protocol, protocol == ProtocolType.SOAP ? MessageVersion.Soap12 : MessageVersion.None),
                new EwsContentTolerance { IgnoreNamespace = false, StrictContentProcessing = true }, out connectRef);
            // A state other than 0 fails the test here, before a bad connectRef is handed on.
            Xunit.Assert.Equal(0, state);
            return connectRef;
        }
    }

    /// <summary>The classes that talk to the stand-in server share it, one after the other.</summary>
    [Xunit.CollectionDefinition("EwsServer")]
    public class ServerCollection : Xunit.ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>The stand-in EWS server on free localhost ports: one open, one with Basic authentication.</summary>
    public class ServerFixture : IDisposable
    {
        public readonly EwsServerHost Server = new EwsServerHost();
        public readonly EwsServerHost SecuredServer = new EwsServerHost();

        public ServerFixture()
        {
            // Both servers serve the same data file, looked for in the test run's base directory.
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EwsServerData.xml");
            Server.Start(FreePort(), dataFile, null, null);
            SecuredServer.Start(FreePort(), dataFile, "admin", "secret");
        }

        private static int FreePort()
        {
            // Binding port 0 makes the system pick a free loopback port; the listener is stopped
            // at once so the server can bind that port.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Stop();
            SecuredServer.Stop();
        }
    }
}
