/*
 * Builds a WCF channel factory from a named endpoint configuration, attaching an optional client
 * certificate and logging what was created; any construction failure is logged and rethrown to the
 * caller.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.Comms
{

    public class CommsFactory
    {
        public static ChannelFactory<T> CreateFactory<T>(string bindingName, X509Certificate2 cert)
        {
            try
            {
                // The string is used as the endpoint configuration name, so the binding and
                // address come from configuration.
                var factory = new ChannelFactory<T>(bindingName);
                if (factory.Credentials != null && cert != null)
                    factory.Credentials.ClientCertificate.Certificate = cert;
                LogHelper.WriteInfo(string.Format("Channelfactory created using {0} with {1}",bindingName,cert == null ? "no cert" : cert.Thumbprint));
                LogHelper.WriteInfo(String.Format("Channelfactory is using {0}", factory.Endpoint.Address));
                return factory;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
                throw;
            }

        }
    }
}
