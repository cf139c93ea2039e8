/*
 * Registry of open connections: a Connection is handed in, and both the references of open
 * connections and a ConnectionInfo per reference come back out.
 */
using System.Collections.Generic;
using Client.Infrastructure.DataModel;

namespace Client.Infrastructure.Services
{
    /// <summary>Keeps track of the open server connections.</summary>
    public interface IServerManager
    {
        void SetConnection(Connection connection);

        List<string> GetOpenConnections();

        ConnectionInfo GetServerInfo(string connectReference);
    }
}
