// Stand-in for the Dorvafen gateway (IInterfaceService) and the Dorvafen management service (IUpdateService),
// outside servers that can't be had here. Every answer is computed from its request and from the App.config.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Dorvafen.ScriptExchange.DataContracts;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Comms.InterfaceService;
using dorvaFen.Adapter.Comms.UpdateService;

namespace DorvafenGateway
{
    static class Program
    {
        static void Main()
        {
            var host = new ServiceHost(typeof(DorvafenGatewayStub));
            host.Open();
            foreach (var endpoint in host.Description.Endpoints)
                Console.WriteLine("Dorvafen gateway stand-in listening on {0}", endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class DorvafenGatewayStub : IInterfaceService, IUpdateService
    {
        static readonly CertificateProvider Certificates = new CertificateProvider();

        public PingResult[] Ping()
        {
            return new[] { new PingResult("Dorvafen Gateway", true) };
        }

        public OperationResult AdapterVersionAudit(string entityId, AdapterVersion adapterVersionInformation)
        {
            Console.WriteLine("AdapterVersionAudit: entity {0}, version {1}", entityId, adapterVersionInformation == null ? null : adapterVersionInformation.Version);
            if (string.IsNullOrEmpty(entityId) || adapterVersionInformation == null || string.IsNullOrEmpty(adapterVersionInformation.Version))
                return new OperationResult { Status = OperationResultType.Failure, ErrorList = new List<OperationError> { new OperationError("G0001", "The audit needs an entity id and a version.") } };
            return new OperationResult { Status = OperationResultType.Success, ErrorList = new List<OperationError>() };
        }

        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage requestMessage)
        {
            var header = requestMessage.Header;
            Console.WriteLine("ReceiveDorvafenMessage: {0} from {1} to {2}", header.MessageType, header.SenderId, header.DestinationId);
            XmlNode scid;
            try
            {
                var payload = new XmlDocument();
                payload.LoadXml(requestMessage.Payload);
                scid = EncryptionHelper.DecryptMessage(payload, Certificates.GetSupportedEncryptionCertificates()).SelectSingleNode("//*[local-name()='SCID']");
            }
            catch (Exception ex)
            {
                return Reply(header, OperationResultType.Failure, Error("G0002", "The payload could not be decrypted: " + ex.Message));
            }
            if (scid == null || scid.InnerText == "")
                return Reply(header, OperationResultType.Failure, Error("G0003", "The message has no SCID."));

            var receipt = new XmlDocument();
            receipt.LoadXml(new XElement("Receipt", new XElement("SCID", scid.InnerText), new XElement("MessageType", header.MessageType), new XElement("ConversationId", header.ConversationId)).ToString());
            return Reply(header, OperationResultType.Success, null, receipt);
        }

        static XElement Error(string code, string description)
        {
            return new XElement("OperationError", new XElement("Code", code), new XElement("Description", description));
        }

        /// <summary>
        /// The gateway's reply: its OperationResult in clear, then the receipt encrypted to the default Dorvafen certificate.
        /// </summary>
        static DorvafenAdapterMessage Reply(DorvafenAdapterMessageHeader request, OperationResultType status, XElement error = null, XmlDocument receipt = null)
        {
            var response = new XmlDocument();
            response.LoadXml(new XElement("ReceiveDorvafenMessageResult", new XElement("OperationResult", new XElement("Status", status), error)).ToString());
            if (receipt != null)
            {
                var certificate = Certificates.GetDefaultEncryptionCertificate();
                response.DocumentElement.AppendChild(response.ImportNode(EncryptionHelper.EncryptMessage(receipt, certificate.Certificate, certificate.Identifier).DocumentElement, true));
            }
            return new DorvafenAdapterMessage
            {
                Header = new DorvafenAdapterMessageHeader(request.MessageType, request.DestinationId, request.SenderId, Guid.NewGuid().ToString(), request.ConversationId),
                Payload = response.OuterXml
            };
        }

        public string Echo(string message)
        {
            return message;
        }

        public UpdateInfo UpdateAvailable(string currentThumbPrint, string entityId, string currentVersion, AutoUpdateType type)
        {
            var latest = ConfigurationManager.AppSettings["Latest" + type + "Version"];
            return new UpdateInfo { HasUpdate = new Version(currentVersion) < new Version(latest), Version = latest, UpdateType = (int)type };
        }

        public UpdateInfo DorvafenCertificateUpdateAvailable(string currentThumbPrint)
        {
            var current = Certificates.GetDefaultEncryptionCertificate();
            return new UpdateInfo { HasUpdate = !string.Equals(currentThumbPrint, current.Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase), Version = current.Identifier };
        }

        public void LogMessage(string currentThumbPrint, string entityId, string area, string message, int typeId)
        {
            Console.WriteLine("LogMessage: entity {0}, {1} ({2}): {3}", entityId, area, typeId, message);
        }

        public void LogUpdateAttempt(string currentThumbPrint, string entityId, AutoUpdateType type, int response)
        {
            Console.WriteLine("LogUpdateAttempt: entity {0}, {1} update, response {2}", entityId, type, response);
        }
    }
}
