/*
 * Runs the real HTTP management module once per test class and checks its connect endpoint: an
 * encoded endpoint in a GET query, or an encoded profile in a multipart POST, arrives as a
 * ServerProfile whose name starts with REMOTE_; a request without a profile gets the text NO
 * PROFILE FOUND!, and any other path gets 404. The fixture records each profile the command
 * receives, and the test constructor clears that record, because xUnit builds a new test class
 * instance for each test while the fixture lives across them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Client.Infrastructure.Services;
using CommonTypes;
using Microsoft.Practices.Prism.Commands;
using Xunit;

namespace Client.Tests
{
    /// <summary>The module listening on localhost:12000, with a command on StartConnectionCommand that receives the profiles.</summary>
    public class HttpManagementInterfaceFixture : IDisposable
    {
        public readonly List<ServerProfile> Started = new List<ServerProfile>();
        private readonly global::Client.ClientHTTPManagementInterface.ClientHTTPManagementInterface _Module;

        public HttpManagementInterfaceFixture()
        {
            // Registers on the application-wide composite command, so every profile the module
            // sends through StartConnectionCommand lands in Started.
            ApplicationCommands.StartConnectionCommand.RegisterCommand(new DelegateCommand<object>(profile => Started.Add((ServerProfile)profile)));
            _Module = new global::Client.ClientHTTPManagementInterface.ClientHTTPManagementInterface(new ListLogger());
            _Module.Initialize();
            // listening once it answers (404 for the root)
            for (int i = 0; i < 50; i++)
            {
                try { new WebClient().DownloadString("http://localhost:12000/"); }
                catch (WebException ex) { if (ex.Response != null) break; }
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // Stops the module through its ClosingCommand.
            _Module.ClosingCommand.Execute(null);
        }
    }

    public class HttpManagementInterfaceTests : IClassFixture<HttpManagementInterfaceFixture>
    {
        private readonly HttpManagementInterfaceFixture _Fixture;

        public HttpManagementInterfaceTests(HttpManagementInterfaceFixture fixture)
        {
            _Fixture = fixture;
            _Fixture.Started.Clear();
        }

        [Fact]
        public void GetWithAnEndpointStartsItsConnection()
        {
            // Uses the same gzip and URL-safe base64 encoding a remote caller uses, from
            // InfrastructureTests.Encode.
            string endpoint = InfrastructureTests.Encode("{\"Address\":\"http://localhost:8080/EWS/DataExchange.svc\"}");

            new WebClient().DownloadString("http://localhost:12000/connect?endpoint=" + endpoint);

            // Started is read right after DownloadString returns, so the module must have run the
            // command before it answered.
            ServerProfile profile = _Fixture.Started[0];
            Assert.Equal("http://localhost:8080/EWS/DataExchange.svc", profile.Address);
            Assert.StartsWith("REMOTE_", profile.Name);
        }

        [Fact]
        public void MultipartPostWithAProfileStartsItsConnection()
        {
            string profile = InfrastructureTests.Encode("{\"Name\":\"Plant\",\"Address\":\"http://localhost:8080/EWS/REST/\",\"Connection\":{\"Protocol\":\"REST\"}}");
            WebClient client = new WebClient();
            // The boundary in this header must match the delimiters in the body below, where the
            // profile part is named profile.
            client.Headers[HttpRequestHeader.ContentType] = "multipart/form-data; boundary=b0undary";

            // UploadData sends a POST by default.
            client.UploadData("http://localhost:12000/connect", Encoding.UTF8.GetBytes(
                "--b0undary\r\nContent-Disposition: form-data; name=\"profile\"\r\n\r\n" + profile + "\r\n--b0undary--\r\n"));

            ServerProfile started = _Fixture.Started[0];
            Assert.Equal("http://localhost:8080/EWS/REST/", started.Address);
            Assert.Equal("REST", started.Connection.Protocol);
            Assert.StartsWith("REMOTE_", started.Name);
        }

        [Fact]
        public void WithoutAProfileNothingStartsAndOtherPathsAreNotFound()
        {
            WebClient client = new WebClient();
            // The form content type makes the POST below url-encoded; its only field, name, is not
            // a profile.
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

            // A GET without an endpoint query and a POST without a profile field both get this
            // text, not an HTTP error.
            Assert.Contains("NO PROFILE FOUND!", client.DownloadString("http://localhost:12000/connect"));
            Assert.Contains("NO PROFILE FOUND!", client.UploadString("http://localhost:12000/connect", "name=Plant"));
            // WebClient throws on a 404, so the status is read from the exception's response.
            WebException notFound = Assert.Throws<WebException>(() => client.DownloadString("http://localhost:12000/other"));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)notFound.Response).StatusCode);
            Assert.Empty(_Fixture.Started);
        }
    }
}
