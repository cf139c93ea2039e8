/*
 * Checks that the server manager, taken from the composition's container, announces a new
 * connection through ConnectEvent. It also checks that the manager answers a published
 * DisconnectEvent by closing that connection, both in its own list and in the communication layer.
 */
using System.Collections.Generic;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using CommonTypes.DataExchange;
using Xunit;

namespace Client.Tests
{
    [Collection("EwsServer")]
    public class ServerManagerTests
    {
        private readonly ServerFixture _Fixture;

        public ServerManagerTests(ServerFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void SetConnectionPublishesConnectEventAndDisconnectEventDropsIt()
        {
            Composition composition = new Composition();
            IServerManager manager = composition.Container.GetExportedValue<IServerManager>();
            string connectRef = composition.Connect(_Fixture.Server.SoapAddress, ProtocolType.SOAP);
            List<ServerInstanceBase> connected = new List<ServerInstanceBase>();
            // The subscription is made before SetConnection so the ConnectEvent it publishes is
            // caught. With Prism's default publisher-thread delivery, the event is already in the
            // list when SetConnection returns.
            composition.Events.GetEvent<ConnectEvent>().Subscribe(connected.Add);

            manager.SetConnection(new Connection(connectRef) { ProfileName = "Plant" });

            Assert.Equal("Plant", connected[0].ServerName);
            Assert.Equal(connectRef, connected[0].ConnReference);
            Assert.Equal(new[] { connectRef }, manager.GetOpenConnections());
            Assert.Equal("Plant", manager.GetServerInfo(connectRef).ProfileName);

            // The event is published directly, without calling Disconnect, so the manager must act
            // on the event by itself. Afterwards both its open connections and the communication
            // references are empty.
            composition.Events.GetEvent<DisconnectEvent>().Publish(connectRef);

            List<string> refs;
            composition.Communication.GetAllConnectionReferences(out refs);
            Assert.Empty(manager.GetOpenConnections());
            Assert.Empty(refs);
        }
    }
}
