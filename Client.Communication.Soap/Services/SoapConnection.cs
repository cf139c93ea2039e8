/*
 * Adds to BaseConnection the WCF channel factory for IDataExchange and the client proxy that calls
 * one server.
 */
using System.ServiceModel;
using Client.Infrastructure.DataModel;

namespace Client.Communication.Soap.Services
{
    public class SoapConnection : BaseConnection
    {
        public ChannelFactory<IDataExchange> Factory { get; set; }

        public IDataExchange Client { get; set; }
    }
}
