/*
 * A Prism module that runs a background thread hosting an HTTP listener on localhost port 12000.
 * Requests whose path ends in "connect" are turned into a server profile and passed to the
 * application's start-connection command. Initialize starts the thread, and listener_run keeps one
 * BeginGetContext pending at a time, so each request is handled in ListenerCallback. The callback
 * decodes a base64, compressed JSON payload, taken from the "endpoint" query parameter on GET or
 * the "profile" form part otherwise, and answers with a small HTML page. ClosingCommand ties
 * application exit to aborting the listening thread.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace Client.ClientHTTPManagementInterface
{
    using System;
    using System.ComponentModel.Composition;
	using System.Text;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Logging;
    using Microsoft.Practices.Prism.Modularity;
	using System.Net;
	using System.IO;
	using System.Threading;
    using System.Windows;

	[ModuleExport(typeof(ClientHTTPManagementInterface))]
	public class ClientHTTPManagementInterface : IModule
    {
        private readonly ILoggerFacade Logger;
		/// <summary>
		/// Set only by Initialize, so Initialize must run before the exit command fires, since
		/// ClosingApplication dereferences it.
		/// </summary>
		private Thread ListeningThread;

        #region Commands

		public DelegateCommand<object> ClosingCommand { get; private set; }

        #endregion

		[ImportingConstructor]
		public ClientHTTPManagementInterface(ILoggerFacade logger)
        {
            Logger = logger;

			ClosingCommand = new DelegateCommand<object>(ClosingApplication);
			// Registering with the composite exit command makes application exit also run
			// ClosingApplication.
			Client.Infrastructure.Services.ApplicationCommands.ExitCommand.RegisterCommand(ClosingCommand); 
        }

        #region IModule Members

        public void Initialize()
        {
            Logger.Log("ClientHTTPManagementInterface: Initialize", Category.Debug, Priority.Low);

			this.ListeningThread = new Thread(new ThreadStart(this.listener_run));
			this.ListeningThread.Start();
        }

		private void listener_run()
		{

			// Check whether the HttpListener Class is supported, i.e. if we are running on at least XP SP2 or Server 2003
			if (!HttpListener.IsSupported)
			{
				Logger.Log("Windows XP SP2 or Server 2003 is required to use the HttpListener class.", Category.Exception, Priority.Low);
				// Aborting here raises ThreadAbortException outside the try below, so neither
				// catch runs and the listener is never created.
				Thread.CurrentThread.Abort();
			}

			HttpListener listener = new HttpListener();

			try
			{
				// Add the prefix, i.e. the URL to listen to
				listener.Prefixes.Add("http://localhost:12000/");

				// Start the web server
				listener.Start();

				// Start an asynchronous listener waiting for a request 
				IAsyncResult result = listener.BeginGetContext(new AsyncCallback(ListenerCallback), listener); 

				Logger.Log("ClientHTTPManagementInterface: waiting for requests on \"http://localhost:12000/\" ...", Category.Debug, Priority.Low);

				while (true)
				{
					// Blocks until the pending accept completes, then queues the next one, so only
					// one BeginGetContext is outstanding at a time.
					result.AsyncWaitHandle.WaitOne();
					result = listener.BeginGetContext(new AsyncCallback(ListenerCallback), listener); 
				}
				
			}
			catch (ThreadAbortException)
			{
				// Reached when ClosingApplication aborts this thread during the wait loop; closing
				// the listener makes the pending EndGetContext throw.
				Logger.Log("ClientHTTPManagementInterface: Listener ThreadAbortException. This is fine though :)", Category.Debug, Priority.Low);
				listener.Close();
			}
			catch (Exception ex)
			{
				Logger.Log("ClientHTTPManagementInterface: Couldn't start HttpListener. Maybe another application blocks TCP port 12000? " + ex.Message, Category.Exception, Priority.Low);
				listener.Close();
			}
		}



		private void ListenerCallback(IAsyncResult result)
		{

			// get the referenced HttpListener and the requests context
			HttpListener listener = null;
			HttpListenerContext context = null;
			HttpListenerRequest request = null;
			try
			{
				listener = (HttpListener)result.AsyncState;
				// Completes the accept started in listener_run and yields the request/response
				// pair.
				context = listener.EndGetContext(result); 
				request = context.Request;
			}
			catch 
			{
				// exception thrown when listener is unexpectedly closed (ThreadAbortException)
				return;
			}

			Logger.Log("MGMT: Got a request from " + request.RemoteEndPoint + " to " + request.Url, Category.Debug, Priority.Low);

			// get the response
			HttpListenerResponse response = context.Response;
			// build the result page
			string responseString = "<!DOCTYPE html>\n";
			responseString += "<html><head></head><body>\n";


			// Takes the last path segment. For example, "/a/connect" splits into "", "a",
			// "connect" and gives "connect", while "/connect/" ends in "" and falls through to
			// 404.
			string functionName = request.Url.AbsolutePath.Split(new char[1] { '/' })[request.Url.AbsolutePath.Split(new char[1] { '/' }).Length - 1];
			switch (functionName)
			{
				case "connect":
					responseString += "Hi there! Request type: " + request.HttpMethod + "<br />";

					CommonTypes.ServerProfile profile = null;

					string jsonstring = string.Empty;

					try
					{
						if (request.HttpMethod == "GET")
						{
							if (request.QueryString["endpoint"] == null)
							{
								responseString += "NO PROFILE FOUND!";
							}
							else
							{

								// Base64 decode, then Decompress, then UTF-8 gives the JSON text.
								// It is echoed into the page before deserialisation, so it appears
								// even when deserialising fails.
								jsonstring = System.Text.Encoding.UTF8.GetString(CommonFunctions.Conversion.Conversions.Decompress(CommonFunctions.Conversion.Conversions.Base64Decode(request.QueryString["endpoint"])));
								responseString += "\n\n\n" + CommonFunctions.Conversion.Conversions.HTMLEntityEncode(jsonstring, false) + "\n\n\n";

								// GET carries an EndpointInformation that is converted to a
								// ServerProfile, whereas the form branch deserialises a full
								// ServerProfile directly.
								CommonTypes.EndpointInformation einfo = (CommonTypes.EndpointInformation)CommonFunctions.Serialisation.SerializationContext.Deserialize(jsonstring, typeof(CommonTypes.EndpointInformation));
								profile = CommonFunctions.Conversion.Conversions.ServerProfileFromEndpointInformation(einfo);
								// The local time string with spaces replaced by underscores gives
								// the profile a distinct name per request time.
								profile.Name = "REMOTE_" + DateTime.Now.ToString().Replace(' ', '_');

								Client.Infrastructure.Services.ApplicationCommands.StartConnectionCommand.Execute(profile);


							}
						}
						else
						{
							// Every non-GET method, not only POST, goes through the form parser.
							CommonFunctions.HttpPostParser.HttpPostParser parser = new CommonFunctions.HttpPostParser.HttpPostParser();
							parser.ParseHeader(request.Headers);
							parser.ParseBody(request.InputStream);

							if (!parser.formparts.ContainsKey("profile"))
							{
								responseString += "NO PROFILE FOUND!";
							}
							else
							{
								jsonstring = System.Text.Encoding.UTF8.GetString(CommonFunctions.Conversion.Conversions.Decompress(CommonFunctions.Conversion.Conversions.Base64Decode(parser.formparts["profile"])));
								profile = (CommonTypes.ServerProfile)CommonFunctions.Serialisation.SerializationContext.Deserialize(jsonstring, typeof(CommonTypes.ServerProfile));
								profile.Name = "REMOTE_" + DateTime.Now.ToString().Replace(' ', '_');

								Client.Infrastructure.Services.ApplicationCommands.StartConnectionCommand.Execute(profile);
							}										

						}
					}
					catch (Exception ex)
					{
						// Any failure in decoding, parsing, deserialising or the command itself
						// ends up here; the partly built page is still sent, with status 400.
						Logger.Log("ClientHTTPManagementInterface: Couldn't start a connection: " + ex.Message, Category.Exception, Priority.Low);
						responseString += "INVALID PROFILE!";
						response.StatusCode = (int)HttpStatusCode.BadRequest;
					}


					break;
				default:
					responseString += "404 - Not found";
					// Any path whose last segment is not "connect" gets this page with status 404.
					response.StatusCode = (int)HttpStatusCode.NotFound;
					break;
			}

			responseString += "</body></html>";
			byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);

			try
			{
				// Get a response stream and write the response to it.
				response.ContentLength64 = buffer.Length;
				System.IO.Stream output = response.OutputStream;
				output.Write(buffer, 0, buffer.Length);
				// You must close the output stream.
				output.Close();
			}
			catch (Exception ex)
			{
				Logger.Log("ClientHTTPManagementInterface: Couldn't send the response: " + ex.Message, Category.Exception, Priority.Low);
				// Drops the connection, since a complete response could not be written.
				response.Abort();
			}
		}


		private void ClosingApplication(object obj)
		{
			// Raises ThreadAbortException in listener_run's wait loop, which lands in its first
			// catch and closes the listener.
			this.ListeningThread.Abort();
		}

        #endregion
    }





}
