/*
 * Types of the saved server profiles, written and read with XmlSerializer: the file's root is
 * Profiles, with one Profile element per server. Every field starts with a default, so a new
 * profile, such as the one Conversions builds from an EndpointInformation, is complete.
 * XmlSerializer keeps a field's default wherever a saved file lacks the element. The two enums
 * give list indexes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CommonTypes
{
    /// <summary>Indexes of ConnectionDetails.AuthenticationList.</summary>
    public enum AuthType
    {
        AUTH_NONE = 0,
        AUTH_HTTP_BASIC = 1,
        AUTH_HTTP_DIGEST = 2
    }

    /// <summary>Indexes of ConnectionConfig.MessageVersionList.</summary>
    public enum MessageVersionType
    {
        MESSAGE_SOAP_1_1 = 0,
        MESSAGE_SOAP_1_2 = 1,
        MESSAGE_SOAP_1_2_ADRESSING_UNI08 = 2,
        MESSAGE_SOAP_1_2_ADRESSING_10 = 3,
        MESSAGE_NONE = 4
    }

    /// <summary>The saved server profiles (ServerProfiles.xml).</summary>
    [XmlRoot("Profiles")]
    public class ServerProfiles
    {
        /// <summary>
        /// [XmlElement] on the list writes each profile as a direct Profile child, without a
        /// wrapping list element.
        /// </summary>
        [XmlElement("Profile")]
        public List<ServerProfile> ServerList = new List<ServerProfile>();
    }

    /// <summary>A saved server: its endpoint, authentication and connection settings.</summary>
    public class ServerProfile
    {
        public string Name = "";
        public string Address = "";
        public ServerProfileInfo Info = new ServerProfileInfo();
        /// <summary>
        /// Nested settings are created up front, so code such as profile.Connection.Protocol needs
        /// no null check.
        /// </summary>
        public ServerProfileAuthentication Authentication = new ServerProfileAuthentication();
        public ServerProfileConnection Connection = new ServerProfileConnection();
    }

    public class ServerProfileInfo
    {
        public string Business = "";
        public string Location = "";
        public string Contact = "";
    }

    public class ServerProfileAuthentication
    {
        /// <summary>
        /// Kept as text, not as the AuthType enum.
        /// </summary>
        public string AuthType = "Anonymous";
        public string Username = "";
        public string Password = "";
    }

    /// <summary>Connection settings, with the defaults of the connect view.</summary>
    public class ServerProfileConnection
    {
        public string Protocol = "SOAP";
        public string Binding = "SOAP 1.2";
        public bool NamespaceIgnore = false;
        public bool StrictProcessing = true;
        public bool CookiesAllowed = true;
        public string RootId = "";
        public int OpenTimeout = 10;
        public int CloseTimeout = 10;
        public int SendTimeout = 10;
        public int ReceiveTimeout = 10;
        /// <summary>
        /// 524288 bytes is 512 KB and 65536 is 64 KB, the same as WCF's own binding defaults.
        /// </summary>
        public int MaxBufferPoolSize = 524288;
        public int MaxBufferSize = 65536;
        public int MaxReceivedMessageSize = 65536;
        public int AlarmPollingTime = 2;
        public int ValuePollingTime = 5;
        public int BlockLoadingSize = 10;
    }

    /// <summary>An endpoint handed in from outside: its address, protocol and binding.</summary>
    public class EndpointInformation
    {
        public string Address = "";
        public string Protocol = "SOAP";
        public string Binding = "SOAP 1.2";
    }
}
