/*
 * Tests the connect module's model: ServerProfilesManager round-trips profiles through an XML
 * file, covering add, replacement by remove and re-add, removal and read-back of nested settings;
 * and the protocol, message version and authentication lists are checked to hold each entry at the
 * index of its enum value. The profile file gets a random name in the temp folder and is deleted
 * at the end.
 */
using System;
using System.IO;
using Client.UI.ConnectModule.Model;
using CommonTypes;
using CommonTypes.DataExchange;
using Xunit;

namespace Client.Tests
{
    public class ConnectModelTests
    {
        [Fact]
        public void ProfilesAreCreatedAddedModifiedRemovedAndReadBackWhole()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            ServerProfilesManager manager = new ServerProfilesManager();
            // Loading a file that does not exist creates it and starts with no profiles.
            manager.LoadXML(file);
            Assert.True(File.Exists(file));
            Assert.Empty(manager.GetProfileNames());

            // Plant sets values in each nested section, Info, Authentication and Connection, so
            // the read-back covers all of them, the password included.
            ServerProfile plant = new ServerProfile { Name = "Plant", Address = "http://localhost:8080/EWS/REST/" };
            plant.Info.Location = "Hall 2";
            plant.Authentication.AuthType = "HTTP Auth Basic";
            plant.Authentication.Password = "secret";
            plant.Connection.Protocol = "REST";
            plant.Connection.StrictProcessing = false;
            plant.Connection.BlockLoadingSize = 25;
            manager.AddProfile(plant);
            manager.AddProfile(new ServerProfile { Name = "Office" });
            // modify: the view model replaces a profile of the same name
            manager.RemoveProfile("Office");
            manager.AddProfile(new ServerProfile { Name = "Office", Address = "http://office/EWS" });
            // Only SaveXML writes; the reader below is a separate manager, so the checks see only
            // what reached the file.
            manager.SaveXML();

            ServerProfilesManager reader = new ServerProfilesManager();
            reader.LoadXML(file);
            ServerProfile read = reader.GetProfile("Plant");
            // Names follow the list after the edits: Plant, then the re-added Office, whose new
            // address replaced the first entry.
            Assert.Equal(new[] { "Plant", "Office" }, reader.GetProfileNames());
            Assert.Equal("http://office/EWS", reader.GetProfile("Office").Address);
            Assert.Equal("http://localhost:8080/EWS/REST/", read.Address);
            Assert.Equal("Hall 2", read.Info.Location);
            Assert.Equal("HTTP Auth Basic", read.Authentication.AuthType);
            Assert.Equal("secret", read.Authentication.Password);
            Assert.Equal("REST", read.Connection.Protocol);
            Assert.False(read.Connection.StrictProcessing);
            Assert.Equal(25, read.Connection.BlockLoadingSize);
            // MaxReceivedMessageSize was never set, so 65536 comes back as the default.
            Assert.Equal(65536, read.Connection.MaxReceivedMessageSize);

            // RemoveProfile returns 0 when it removed the profile and -1 when no profile has that
            // name.
            Assert.Equal(0, reader.RemoveProfile("Plant"));
            Assert.Equal(-1, reader.RemoveProfile("Plant"));
            Assert.False(reader.ExistsProfile("Plant"));
            File.Delete(file);
        }

        [Fact]
        public void EnumIndexesNameTheirListEntries()
        {
            // Each list entry sits at the index equal to its enum value, so casting an enum picks
            // its display text.
            ConnectionConfig config = new ConnectionConfig();
            ConnectionDetails details = new ConnectionDetails();

            Assert.Equal("SOAP", config.ProtocolList[(int)ProtocolType.PROT_SOAP]);
            Assert.Equal("REST", config.ProtocolList[(int)ProtocolType.PROT_REST]);
            Assert.Equal("SOAP 1.1", config.MessageVersionList[(int)MessageVersionType.MESSAGE_SOAP_1_1]);
            Assert.Equal("SOAP 1.2", config.MessageVersionList[(int)MessageVersionType.MESSAGE_SOAP_1_2]);
            Assert.Equal("SOAP 1.2 WS-Addressing Aug 2004", config.MessageVersionList[(int)MessageVersionType.MESSAGE_SOAP_1_2_ADRESSING_UNI08]);
            Assert.Equal("SOAP 1.2 WS-Addressing 1.0", config.MessageVersionList[(int)MessageVersionType.MESSAGE_SOAP_1_2_ADRESSING_10]);
            Assert.Equal("NONE", config.MessageVersionList[(int)MessageVersionType.MESSAGE_NONE]);
            Assert.Equal("Anonymous", details.AuthenticationList[(int)AuthType.AUTH_NONE]);
            Assert.Equal("HTTP Auth Basic", details.AuthenticationList[(int)AuthType.AUTH_HTTP_BASIC]);
            Assert.Equal("HTTP Auth Digest", details.AuthenticationList[(int)AuthType.AUTH_HTTP_DIGEST]);
            // a new profile saves the same defaults the view starts with
            Assert.Equal(config.ProtocolList[config.SelectedProtocol], new ServerProfile().Connection.Protocol);
            Assert.Equal(config.MessageVersionList[config.SelectedMessageVersion], new ServerProfile().Connection.Binding);
        }
    }
}
