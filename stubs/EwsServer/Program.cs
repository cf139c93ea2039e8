// Stand-in EWS server: starts the SOAP 1.2 and the REST endpoint on one port.
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using Client.Communication.Soap.Services;

namespace EwsServer
{
    public class EwsServerHost
    {
        private ServiceHost _SoapHost;
        private WebServiceHost _RestHost;

        public string SoapAddress { get; private set; }

        public string RestAddress { get; private set; }

        /// <summary>Serves the data file on localhost:port; Basic authentication when a user is given.</summary>
        public void Start(int port, string dataFile, string username, string password)
        {
            EwsModel model = new EwsModel(dataFile);
            BasicAuthentication authentication = new BasicAuthentication(username, password);
            SoapAddress = string.Format("http://localhost:{0}/EWS/DataExchange.svc", port);
            RestAddress = string.Format("http://localhost:{0}/EWS/REST/", port);

            _SoapHost = new ServiceHost(new SoapService(model, authentication));
            Binding soap12 = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap12, Encoding.UTF8), new HttpTransportBindingElement());
            _SoapHost.AddServiceEndpoint(typeof(IDataExchange), soap12, SoapAddress);
            _SoapHost.Open();

            _RestHost = new WebServiceHost(new RestService(model, authentication), new Uri(RestAddress));
            _RestHost.AddServiceEndpoint(typeof(IEwsRestService), new WebHttpBinding(), "");
            _RestHost.Open();
        }

        public void Stop()
        {
            _SoapHost.Close();
            _RestHost.Close();
        }
    }

    public static class Program
    {
        /// <summary>EwsServer.exe [port [username password]]: serves EwsServerData.xml beside the exe.</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EwsServerData.xml");
            EwsServerHost host = new EwsServerHost();
            host.Start(port, dataFile, args.Length > 2 ? args[1] : null, args.Length > 2 ? args[2] : null);
            Console.WriteLine("SOAP 1.2: {0}", host.SoapAddress);
            Console.WriteLine("REST:     {0}", host.RestAddress);
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            host.Stop();
        }
    }
}
