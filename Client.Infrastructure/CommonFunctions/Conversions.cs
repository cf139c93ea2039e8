using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using CommonTypes;

namespace CommonFunctions.Conversion
{
    public static class Conversions
    {
        /// <summary>
        /// Decodes base64, also in its URL-safe form ('-', '_', no padding) and as a URL query
        /// hands it on, with '+' turned into ' '.
        /// </summary>
        public static byte[] Base64Decode(string encoded)
        {
            string base64 = encoded.Replace(' ', '+').Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }

        /// <summary>Decompresses GZip data.</summary>
        public static byte[] Decompress(byte[] compressed)
        {
            using (GZipStream gzip = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
            using (MemoryStream result = new MemoryStream())
            {
                gzip.CopyTo(result);
                return result.ToArray();
            }
        }

        /// <summary>Encodes text for an HTML page, line breaks as &lt;br /&gt; when asked.</summary>
        public static string HTMLEntityEncode(string text, bool encodeLineBreaks)
        {
            string encoded = WebUtility.HtmlEncode(text);
            return encodeLineBreaks ? encoded.Replace("\r\n", "<br />").Replace("\n", "<br />") : encoded;
        }

        /// <summary>A server profile for the endpoint, with the default settings otherwise.</summary>
        public static ServerProfile ServerProfileFromEndpointInformation(EndpointInformation endpoint)
        {
            ServerProfile profile = new ServerProfile();
            profile.Address = endpoint.Address;
            profile.Connection.Protocol = endpoint.Protocol;
            profile.Connection.Binding = endpoint.Binding;
            return profile;
        }
    }
}
