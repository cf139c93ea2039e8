/*
 * Tests helpers the client shares: the compress-and-encode form in which a remote caller sends
 * profiles and endpoints, undone with Conversions and deserialized with SerializationContext;
 * base64 decoding of its variants; the HTTP POST parser for multipart and url-encoded bodies; date
 * validation; and the texts for status codes and value item states. Encode is the sending side,
 * and the HTTP management interface tests use it too.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Text;
using Client.Infrastructure.Converter;
using Client.Infrastructure.Services;
using CommonFunctions.Conversion;
using CommonFunctions.Serialisation;
using CommonTypes;
using Xunit;

namespace Client.Tests
{
    public class InfrastructureTests
    {
        /// <summary>JSON compressed and base64 encoded, URL-safe, as a remote caller sends it.</summary>
        internal static string Encode(string json)
        {
            // The GZipStream must be disposed before ToArray, so its last block and footer are
            // already in the memory stream.
            MemoryStream compressed = new MemoryStream();
            using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                gzip.Write(bytes, 0, bytes.Length);
            }
            // Standard base64 made URL-safe: padding dropped, '+' to '-' and '/' to '_'; for
            // example "+/8=" becomes "-_8".
            return Convert.ToBase64String(compressed.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string Decode(string encoded)
        {
            // Reverses Encode: base64 to bytes, decompression, then UTF-8 text.
            return Encoding.UTF8.GetString(Conversions.Decompress(Conversions.Base64Decode(encoded)));
        }

        [Fact]
        public void EncodedServerProfileDecodesToTheProfile()
        {
            string json = "{\"Name\":\"Plant\",\"Address\":\"http://localhost:8080/EWS\",\"Authentication\":{\"AuthType\":\"HTTP Auth Basic\",\"Username\":\"admin\"},\"Connection\":{\"Protocol\":\"REST\",\"OpenTimeout\":30}}";

            // The JSON makes the whole round trip, so the test covers both encoding sides and the
            // profile mapping together.
            ServerProfile profile = (ServerProfile)SerializationContext.Deserialize(Decode(Encode(json)), typeof(ServerProfile));

            Assert.Equal("http://localhost:8080/EWS", profile.Address);
            Assert.Equal("HTTP Auth Basic", profile.Authentication.AuthType);
            Assert.Equal("admin", profile.Authentication.Username);
            Assert.Equal("REST", profile.Connection.Protocol);
            Assert.Equal(30, profile.Connection.OpenTimeout);
            // what the JSON leaves out keeps the connect view's defaults
            Assert.Equal("", profile.Authentication.Password);
            Assert.Equal("SOAP 1.2", profile.Connection.Binding);
            Assert.Equal(65536, profile.Connection.MaxBufferSize);
            Assert.Equal("", profile.Info.Business);
        }

        [Fact]
        public void EndpointInformationFromAUrlQueryBecomesAProfile()
        {
            string json = "{\"Address\":\"https://localhost/EWS/DataExchange.svc\",\"Binding\":\"SOAP 1.1\"}";

            EndpointInformation endpoint = (EndpointInformation)SerializationContext.Deserialize(Decode(Encode(json)), typeof(EndpointInformation));
            // The endpoint JSON carries only an address and a binding; the conversion must supply
            // protocol SOAP and Anonymous authentication, as checked below.
            ServerProfile profile = Conversions.ServerProfileFromEndpointInformation(endpoint);

            // standard, URL-safe, and as a URL query hands on a '+': as ' '
            Assert.Equal(new byte[] { 0xFB, 0xFF }, Conversions.Base64Decode("+/8="));
            // Missing padding is accepted: the three characters decode to the same two bytes as
            // the padded form.
            Assert.Equal(new byte[] { 0xFB, 0xFF }, Conversions.Base64Decode("-_8"));
            Assert.Equal(new byte[] { 0xFB, 0xFF }, Conversions.Base64Decode(" /8="));
            Assert.Equal("https://localhost/EWS/DataExchange.svc", profile.Address);
            Assert.Equal("SOAP 1.1", profile.Connection.Binding);
            Assert.Equal("SOAP", profile.Connection.Protocol);
            Assert.Equal("Anonymous", profile.Authentication.AuthType);
        }

        [Fact]
        public void MultipartPostGivesItsParts()
        {
            CommonFunctions.HttpPostParser.HttpPostParser parser = new CommonFunctions.HttpPostParser.HttpPostParser();
            // The boundary is quoted in the header, so the parser has to drop the quotes to find
            // --XyZ in the body.
            NameValueCollection headers = new NameValueCollection { { "Content-Type", "multipart/form-data; boundary=\"XyZ\"" } };
            // Each part's value ends before the CRLF ahead of the next delimiter, so the file part
            // keeps its inner line break but not its last one.
            string body = "--XyZ\r\nContent-Disposition: form-data; name=\"profile\"\r\n\r\nH4sI+/=\r\n" +
                          "--XyZ\r\nContent-Disposition: form-data; name=\"file\"; filename=\"name.txt\"\r\nContent-Type: text/plain\r\n\r\nline 1\r\nline 2\r\n" +
                          "--XyZ--\r\n";

            parser.ParseHeader(headers);
            parser.ParseBody(new MemoryStream(Encoding.UTF8.GetBytes(body)));

            // formparts is keyed by the form field name; the part that has a filename is stored
            // under "file", not under name.txt.
            Assert.Equal(2, parser.formparts.Count);
            Assert.Equal("H4sI+/=", parser.formparts["profile"]);
            Assert.Equal("line 1\r\nline 2", parser.formparts["file"]);
        }

        [Fact]
        public void UrlEncodedPostGivesItsParts()
        {
            CommonFunctions.HttpPostParser.HttpPostParser parser = new CommonFunctions.HttpPostParser.HttpPostParser();

            parser.ParseHeader(new NameValueCollection { { "Content-Type", "application/x-www-form-urlencoded; charset=UTF-8" } });
            // Values are percent-decoded, '+' becomes a space, and a key without '=' gets an empty
            // value.
            parser.ParseBody(new MemoryStream(Encoding.UTF8.GetBytes("profile=H4sI%2B%2F%3D&name=a+b&empty")));

            Assert.Equal("H4sI+/=", parser.formparts["profile"]);
            Assert.Equal("a b", parser.formparts["name"]);
            Assert.Equal("", parser.formparts["empty"]);
        }

        [Fact]
        public void ValidateDateTellsASetTimeFromAnUnsetOne()
        {
            // A set date validates, while default(DateTime), 1 January of year 1, does not.
            Assert.True(CommonFunctions.Validation.Validation.ValidateDate(new DateTime(2026, 1, 1)));
            Assert.False(CommonFunctions.Validation.Validation.ValidateDate(new DateTime()));
        }

        [Fact]
        public void StatusAndValueStateTexts()
        {
            // A known code prints its name and number; -2 has no name and gets the unknown text
            // with its number.
            Assert.Equal("AuthenticationFailed (-8)", StatusCode.GetStatusCodeString(-8));
            Assert.Equal("Unknown status code (-2)", StatusCode.GetStatusCodeString(-2));
            // State 2 converts to its name, Forced; 7 has no name and comes back as its digits.
            Assert.Equal("Forced", ValueItemStateConverter.Convert(2));
            Assert.Equal("7", ValueItemStateConverter.Convert(7));
        }
    }
}
