/*
 * Settings objects for one EWS connection (protocol, credentials, binding limits and timeouts,
 * content tolerance and polling intervals), plus EwsServerInfo, which records a connected server
 * and answers whether it lists an operation. BaseConnection and Connection hold these per
 * connection.
 */
using System.Collections.Generic;
using System.Net;
using System.ServiceModel.Channels;

namespace CommonTypes.DataExchange
{
    public enum ProtocolType
    {
        SOAP = 0,
        REST = 1,
        HTTP = 2,
        /// <summary>
        /// Aliases that share the values of SOAP and REST, so 0 is both SOAP and PROT_SOAP, and
        /// turning a value into its name may give either.
        /// </summary>
        PROT_SOAP = SOAP,
        PROT_REST = REST
    }

    /// <summary>Credentials of a connection.</summary>
    public class EwsSecurity
    {
        public AuthenticationSchemes AuthenticationScheme { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>Binding of a connection; timeouts in seconds.</summary>
    public class EwsBindingConfig
    {
        public MessageVersion MessageVersion { get; set; }
        public ProtocolType Protocol { get; set; }
        public bool AllowCookies { get; set; }
        public AuthenticationSchemes AuthenticationScheme { get; set; }
        /// <summary>
        /// Held as int, so these sizes cannot go beyond int.MaxValue.
        /// </summary>
        public int MaxBufferPoolSize { get; set; }
        public int MaxBufferSize { get; set; }
        public int MaxReceivedMessageSize { get; set; }
        public int OpenTimeout { get; set; }
        public int ReceiveTimeout { get; set; }
        public int SendTimeout { get; set; }
        public int CloseTimeout { get; set; }
        public int BlockLoadingSize { get; set; }
    }

    /// <summary>How strictly a server's answers are processed.</summary>
    public class EwsContentTolerance
    {
        public bool IgnoreNamespace { get; set; }
        public bool StrictContentProcessing { get; set; }
    }

    /// <summary>Polling intervals of a connection, in seconds.</summary>
    public class EwsEventConfiguration
    {
        public int AlarmEventPollingInterval { get; set; }
        public int GetValuesPollingInterval { get; set; }
    }

    /// <summary>A connected server: its endpoint, version and supported operations.</summary>
    public class EwsServerInfo
    {
        /// <summary>
        /// Starts empty, so IsSupportedOperation answers false rather than throwing before
        /// SetSupportedOperations runs.
        /// </summary>
        private List<string> _SupportedOperations = new List<string>();

        public string EndpointAddress { get; set; }
        public string MajorVersion { get; set; }
        public string MinorVersion { get; set; }
        public string TargetNamespace { get; set; }

        public void SetSupportedOperations(List<string> operations)
        {
            // Copies the list, so later changes to the caller's list have no effect; a null list
            // throws ArgumentNullException.
            _SupportedOperations = new List<string>(operations);
        }

        public bool IsSupportedOperation(string operation)
        {
            // Case-sensitive ordinal match: "GetValues" is not found if the server listed
            // "getvalues".
            return _SupportedOperations.Contains(operation);
        }
    }
}
