using System.Configuration;
using System.ServiceModel;
using System.Threading;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Comms;

namespace CertAssistService
{
    public static class Program
    {
        /// <summary>
        /// The outbound service over the gateway's client endpoint "InterfaceService", for the App.config's entity.
        /// </summary>
        public static AdapterOutboundService CreateOutboundService()
        {
            var settings = ConfigurationManager.AppSettings;
            return new AdapterOutboundService("InterfaceService", new CertificateProvider(), settings["EntityId"], settings["HealthIdCode"]);
        }

        static void Main()
        {
            var host = new ServiceHost(CreateOutboundService());
            host.Open();
            LogHelper.WriteInfo("CertAssistService listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
