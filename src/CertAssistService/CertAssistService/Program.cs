/*
 * Hosts the outbound service and the store-and-forward service in one console process, then loops
 * forever forwarding stored messages. Both hosts share one AdapterOutboundService object, so
 * stored messages go out through the same adapter cache that live calls use. Each pass sleeps for
 * one interval before it checks, so the first forwarding attempt comes one interval after
 * start-up.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using Dorvafen.ScriptExchangeAdapter;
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

        /// <summary>
        /// One tick of the forwarding timer: forwards the stored messages when some wait and the gateway is available.
        /// </summary>
        public static void ForwardStoredMessages(IStoreAndForward storeAndForward, string senderNo)
        {
            // The store is checked first, so the gateway is pinged only when files are waiting; a
            // ping that throws propagates to the caller.
            if (storeAndForward.IsMessagesToForward() && storeAndForward.IsDorvafenGatewayAvailable(senderNo))
                storeAndForward.ForwardMessages();
        }

        static void Main()
        {
            var entityId = ConfigurationManager.AppSettings["EntityId"];
            var outbound = CreateOutboundService();
            var storeAndForward = new StoreAndForward(outbound, entityId);
            // Passing instances to ServiceHost needs both classes marked
            // InstanceContextMode.Single; the endpoints come from the App.config.
            foreach (var host in new[] { new ServiceHost(outbound), new ServiceHost(storeAndForward) })
            {
                host.Open();
                LogHelper.WriteInfo("CertAssistService listening on " + host.Description.Endpoints[0].Address);
            }
            while (true)
            {
                // IntervalInSeconds is read on every pass, so a change through its setter applies
                // from the next sleep; a value of 30 sleeps 30000 ms.
                Thread.Sleep(storeAndForward.IntervalInSeconds * 1000);
                try
                {
                    // Exceptions are logged and swallowed so that one failed pass doesn't stop the
                    // loop.
                    ForwardStoredMessages(storeAndForward, entityId);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex, "Forwarding the stored messages failed.");
                }
            }
        }
    }
}
