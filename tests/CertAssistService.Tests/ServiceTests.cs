/*
 * Runs the outbound service that Program builds against the in-process stub gateway. The tests
 * cover SCIDs and sends for the configured entity or another sender, and how adapter, gateway and
 * connection failures reach the caller as faults. They also cover the built executable answering
 * over HTTP, and the store-and-forward queue keeping, forwarding or setting aside messages as the
 * gateway goes down, comes back or refuses.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter;
using dorvaFen.Adapter.Common;
using Xunit;

namespace CertAssistService.Tests
{
    /// <summary>
    /// The outbound and the store-and-forward services as Program joins them, against the stand-in.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        ServiceHost _gateway = GatewayTests.OpenGateway();
        /// <summary>
        /// Built the way Program builds it, so these tests see the same wiring as the running
        /// service.
        /// </summary>
        readonly AdapterOutboundService _service = Program.CreateOutboundService();

        public void Dispose()
        {
            _gateway.Close();
        }

        [Fact]
        public void Program_StartsAndAnswersOverHttp()
        {
            // Runs the built executable under mono from the folder five levels up, with its
            // standard output redirected so the test can tell when it is ready.
            var start = new ProcessStartInfo("mono", Path.GetFullPath("CertAssistService.exe")) { WorkingDirectory = Path.GetFullPath("../../../../.."), UseShellExecute = false, RedirectStandardOutput = true };
            using (var program = Process.Start(start))
            {
                try
                {
                    // Blocks until the program prints that it is listening, so the calls below
                    // don't race its start.
                    while (!program.StandardOutput.ReadLine().Contains("listening on")) { }
                    // The test expects the program to listen on port 8731 at path /adapter.
                    var client = new ChannelFactory<IScriptExchangeAdapterOutbound>(new BasicHttpBinding(), "http://localhost:8731/adapter").CreateChannel();
                    Assert.StartsWith("1ENT01", client.GenerateSCID());
                    Assert.Equal("Adapter - ENT01", client.Ping()[0].Name);
                }
                finally
                {
                    // Killed in finally so the child process never outlives a failing assertion.
                    program.Kill();
                }
            }
        }

        [Fact]
        public void GenerateSCID_IsForTheConfiguredEntityOrTheSender()
        {
            // Without a sender, the configured entity ENT01 is used; GenerateSCIDWithSenderId puts
            // the given sender in its place.
            Assert.StartsWith("1ENT01", _service.GenerateSCID());
            Assert.StartsWith("1ENT02", _service.GenerateSCIDWithSenderId("ENT02"));
        }

        [Fact]
        public void SendDorvafenMessage_ReturnsTheGatewaysReceipt()
        {
            var scid = _service.GenerateSCIDWithSenderId("ENT02");
            // The SCID was made for ENT02 and is sent as ENT02, so it validates and the receipt
            // echoes it back.
            var reply = _service.SendDorvafenMessageWithSenderId(Sample.Prescription(scid), "DORVAFEN001", Guid.Empty, "ENT02", "DEST1");
            Assert.Equal(scid, Sample.Load(reply.Payload).SelectSingleNode("//Receipt/SCID").InnerText);
            Assert.NotNull(_service.SendDorvafenMessage(Sample.Prescription(_service.GenerateSCID()), "DORVAFEN001", Guid.Empty, "DEST1").Payload);
        }

        [Fact]
        public void SendDorvafenMessage_FailuresReachTheCallerAsServiceFaults()
        {
            // An SCID made for ENT02 but sent under the configured ENT01 fails the entity check
            // with E99012.
            var badScid = Assert.Throws<FaultException<ServiceFault>>(() => _service.SendDorvafenMessage(Sample.Prescription(_service.GenerateSCIDWithSenderId("ENT02")), "DORVAFEN001", Guid.Empty, "DEST1"));
            Assert.Equal(ErrorCodes.E99012, badScid.Detail.Code);
            // A message the gateway refuses arrives as a fault with the gateway's G0003.
            var refused = Assert.Throws<FaultException<ServiceFault>>(() => _service.SendDorvafenMessage("<ePrescription />", "DORVAFEN010", Guid.Empty, "DEST1"));
            Assert.Equal("G0003", refused.Detail.Code);
            // With the host closed, a valid send fails with E99017 instead.
            _gateway.Close();
            var down = Assert.Throws<FaultException<ServiceFault>>(() => _service.SendDorvafenMessage(Sample.Prescription(_service.GenerateSCID()), "DORVAFEN001", Guid.Empty, "DEST1"));
            Assert.Equal(ErrorCodes.E99017, down.Detail.Code);
        }

        [Fact]
        public void Ping_IsForTheSender_AndTheVersionIsTheAdapters()
        {
            // Ping names the adapter after the sender passed in, or after ENT01 by default.
            Assert.Equal(new[] { "Adapter - ENT02", "Dorvafen Gateway" }, _service.PingWithSenderId("ENT02").Select(p => p.Name));
            Assert.Equal("Adapter - ENT01", _service.Ping()[0].Name);
            Assert.Equal("1.0.0.0", _service.GetAdapterVersion().Version);
        }
    
        /// <summary>
        /// Deletes the relative store folder, with its messages and logs, so each test's checks on
        /// files and activity.log see only its own entries. Sequential running keeps tests out of
        /// each other's store.
        /// </summary>
        StoreAndForward EmptyStore()
        {
            if (Directory.Exists("store"))
                Directory.Delete("store", true);
            return new StoreAndForward(_service, Sample.EntityId);
        }

        [Fact]
        public void StoredMessage_WaitsWhileTheGatewayIsDown_ThenIsForwarded()
        {
            var store = EmptyStore();
            var scid = _service.GenerateSCID();
            // Closed before storing, so the first forward attempt can't reach the gateway.
            _gateway.Close();
            store.StoreMessage(new DorvafenAdapterMessage { Payload = Sample.Prescription(scid) }, "DORVAFEN001", "", "DEST1");
            Program.ForwardStoredMessages(store, Sample.EntityId);
            // The message stays queued, and the log has a tab-separated Stored line with its SCID.
            Assert.True(store.IsMessagesToForward());
            Assert.Contains("\tStored\t" + scid, File.ReadAllText("store/logs/activity.log"));

            _gateway = GatewayTests.OpenGateway();
            // Once the host is back, forwarding empties the message store and logs SendCompleted.
            Program.ForwardStoredMessages(store, Sample.EntityId);
            Assert.Empty(Directory.GetFiles(store.GetMessageStorePath()));
            Assert.Contains("\tSendCompleted\t" + scid, File.ReadAllText("store/logs/activity.log"));
        }

        [Fact]
        public void StoredMessage_ThatTheGatewayRefuses_MovesToTheErrorStore()
        {
            var store = EmptyStore();
            // Stored as DORVAFEN010, the empty ePrescription reaches the gateway, which refuses it
            // for having no SCID.
            store.StoreMessage(new DorvafenAdapterMessage { Payload = "<ePrescription />" }, "DORVAFEN010", "", "DEST1");
            Program.ForwardStoredMessages(store, Sample.EntityId);
            // A refused message is not left queued: it moves to the error store, and the log gets
            // a SendFailed line holding the gateway's code and description.
            Assert.False(store.IsMessagesToForward());
            Assert.Single(Directory.GetFiles(store.GetErrorStorePath()));
            Assert.Contains("\tSendFailed\t", File.ReadAllText("store/logs/activity.log"));
            Assert.Contains("G0003: The message has no SCID.", File.ReadAllText("store/logs/activity.log"));
        }
    }
}
