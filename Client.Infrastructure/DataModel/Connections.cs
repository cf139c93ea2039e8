/*
 * Per-connection records keyed by a connect reference: BaseConnection is what a communication
 * module keeps and what SoapConnection extends, Connection is what IServerManager.SetConnection
 * takes, and ConnectionInfo, which GetServerInfo returns, leaves out binding, security and
 * tolerance.
 */
using CommonTypes.DataExchange;

namespace Client.Infrastructure.DataModel
{
    /// <summary>What a communication module keeps of one open connection.</summary>
    public class BaseConnection
    {
        public string ConnectReference { get; set; }

        public EwsServerInfo Server { get; set; }

        public EwsSecurity Security { get; set; }

        public EwsBindingConfig Binding { get; set; }

        public EwsContentTolerance Tolerance { get; set; }
    }

    /// <summary>A connection handed to the server manager.</summary>
    public class Connection
    {
        public Connection(string connectRef)
        {
            // The reference is set only here (the setter is private), so it stays fixed for the
            // object's life.
            ConnectRef = connectRef;
        }

        public string ConnectRef { get; private set; }

        public string ProfileName { get; set; }

        /// <summary>
        /// These properties start null; the caller fills each one.
        /// </summary>
        public EwsServerInfo ServerInfo { get; set; }

        public EwsBindingConfig BindingInfo { get; set; }

        public EwsSecurity SecurityInfo { get; set; }

        public EwsContentTolerance ToleranceBehaviour { get; set; }

        public EwsEventConfiguration EventConfig { get; set; }
    }

    /// <summary>The server manager's information about a connection.</summary>
    public class ConnectionInfo
    {
        public string ConnectRef { get; set; }

        public string ProfileName { get; set; }

        public EwsServerInfo ServerInfo { get; set; }

        public EwsEventConfiguration EventConfig { get; set; }
    }
}
