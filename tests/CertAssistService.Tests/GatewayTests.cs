/*
 * Runs DirectAdapter and an UpdateService client against the stub gateway opened in-process. The
 * tests check that replies come back decrypted and that gateway refusals surface as faults
 * carrying the gateway's code. They also check that the adapter recovers after the host is closed
 * and reopened, or after its connection is reset.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Comms.Helpers;
using dorvaFen.Adapter.Comms.UpdateService;
using DorvafenGateway;
using Xunit;

namespace CertAssistService.Tests
{
    /// <summary>
    /// DirectAdapter and UpdateServiceClient against the stand-in, hosted here.
    /// </summary>
    public class GatewayTests : IDisposable
    {
        /// <summary>
        /// Not readonly because a test that closes the host reopens it into this field, so Dispose
        /// closes the live one. xUnit builds a new instance per test, so each test starts with a
        /// freshly opened host.
        /// </summary>
        ServiceHost _gateway = OpenGateway();
        readonly DirectAdapter _adapter = Sample.Adapter();

        /// <summary>
        /// Shared with ServiceTests. ServiceHost takes its endpoints from the test assembly's
        /// configuration, which is where the adapter's InterfaceService and UpdateService clients
        /// connect.
        /// </summary>
        internal static ServiceHost OpenGateway()
        {
            var host = new ServiceHost(typeof(DorvafenGatewayStub));
            host.Open();
            return host;
        }

        public void Dispose()
        {
            _gateway.Close();
        }

        /// <summary>
        /// Sends as the adapter's callers do, with an empty conversation Guid and destination
        /// DEST1, after MessageBuilder has filled in the message.
        /// </summary>
        DorvafenAdapterMessage Send(string prescription, string messageType = "DORVAFEN001")
        {
            return _adapter.SendDorvafenMessage(MessageBuilder.AssembleMessage(prescription, messageType), messageType, Guid.Empty, "DEST1");
        }

        [Fact]
        public void Ping_GivesTheGatewaysEntryAgainOnceItIsBack()
        {
            // The adapter's own entry comes first, named after entity ENT01, and is followed by
            // the gateway's single entry.
            Assert.Equal(new[] { "Adapter - ENT01", "Dorvafen Gateway" }, _adapter.Ping().Select(p => p.Name));
            _gateway.Close();
            // With the host closed, Ping still answers, just without the gateway's entry.
            Assert.Equal(new[] { "Adapter - ENT01" }, _adapter.Ping().Select(p => p.Name));
            _gateway = OpenGateway();
            // A reopened host is reached again without rebuilding the adapter.
            Assert.Equal(2, _adapter.Ping().Count);
        }

        [Fact]
        public void SendDorvafenMessage_ReturnsTheDecryptedReply()
        {
            var scid = _adapter.GenerateSCID();
            // The gateway replies with a receipt encrypted to the default certificate. The payload
            // handed back is already decrypted, so the receipt can be read directly.
            var reply = Sample.Load(Send(Sample.Prescription(scid)).Payload);
            Assert.Equal(scid, reply.SelectSingleNode("//Receipt/SCID").InnerText);
            Assert.Equal("DORVAFEN001", reply.SelectSingleNode("//Receipt/MessageType").InnerText);
        }

        [Fact]
        public void SendDorvafenMessage_GatewayRefusalIsAServiceFault_AndTheNextSendGoesThrough()
        {
            // An empty ePrescription has no SCID, so the gateway answers G0003, and the adapter
            // turns that failure into a fault carrying the gateway's code.
            var fault = Assert.Throws<FaultException<ServiceFault>>(() => Send("<ePrescription />", "DORVAFEN010"));
            Assert.Equal("G0003", fault.Detail.Code);
            // The refusal leaves the adapter able to send again.
            Assert.NotNull(Send(Sample.Prescription(_adapter.GenerateSCID())).Payload);
        }

        [Fact]
        public void AdapterVersionAudit_FailsWithTheGatewaysError()
        {
            // Succeeds because both the entity and the version are present.
            _adapter.AdapterVersionAudit(new AdapterVersion { Version = "1.0.0.0" });
            // An AdapterVersion without a Version makes the gateway return G0001. The adapter's
            // exception message carries both its own E99032 and the gateway's code.
            var failure = Assert.ThrowsAny<Exception>(() => _adapter.AdapterVersionAudit(new AdapterVersion()));
            Assert.Contains("E99032", failure.Message);
            Assert.Contains("G0001", failure.Message);
        }

        [Fact]
        public void ResetConnection_NextCallReachesTheGateway()
        {
            // Opens the connection first so that the reset has one to drop.
            _adapter.Ping();
            _adapter.ResetConnection();
            Assert.Equal(2, _adapter.Ping().Count);
        }

        [Fact]
        public void UpdateServiceClient_AnswersFromTheManagementService()
        {
            // The endpoint named UpdateService in the test configuration leads to the same host.
            var client = new UpdateServiceClient("UpdateService");
            Assert.Equal("hello", client.Echo("hello"));
            Assert.True(client.UpdateAvailable("", Sample.EntityId, "0.9", AutoUpdateType.Adapter).HasUpdate);
            Assert.False(client.UpdateAvailable("", Sample.EntityId, "1.0.0.0", AutoUpdateType.Adapter).HasUpdate);
            // The test and the stub read the same certificate folder setting, so this thumbprint
            // matches the one the stub compares against, ignoring case.
            var current = new CertificateProvider().GetDefaultEncryptionCertificate().Certificate.Thumbprint;
            Assert.False(client.DorvafenCertificateUpdateAvailable(current).HasUpdate);
            Assert.True(client.DorvafenCertificateUpdateAvailable("0000").HasUpdate);
            // The log calls only print in the stub; reaching Close shows they return without a
            // fault.
            client.LogMessage(current, Sample.EntityId, "Tests", "hello", 1);
            client.LogUpdateAttempt(current, Sample.EntityId, AutoUpdateType.Adapter, 0);
            client.Close();
        }
    }
}
