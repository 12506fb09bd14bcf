/*
 * Persists outgoing messages as DataContract XML files, resends them later and keeps a
 * tab-separated activity log alongside. StoreMessage writes one file per message into the message
 * store, named after a new message id. The timer in Program calls IsMessagesToForward and then
 * IsDorvafenGatewayAvailable before ForwardMessages. ForwardMessages sends each file through the
 * shared AdapterOutboundService, then deletes it or moves it to the error store. Folder paths are
 * re-read from appSettings on every call, while the interval is read once in the constructor.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter;
using dorvaFen.Adapter.Comms.Helpers;

namespace CertAssistService
{
    /// <summary>
    /// Stores the messages that can't go now, one file each in the message store, and forwards them through the
    /// outbound service. The store folders and the interval come from appSettings.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class StoreAndForward : IStoreAndForward
    {
        /// <summary>
        /// One serializer is shared for writing and reading, so stored files round-trip as
        /// DorvafenAdapterMessage.
        /// </summary>
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(DorvafenAdapterMessage));
        /// <summary>
        /// Serialises appends to the single activity log, because WCF calls and the forwarding loop
        /// in Program run on different threads.
        /// </summary>
        readonly object _logLock = new object();
        readonly AdapterOutboundService _outbound;
        readonly string _entityId;

        public StoreAndForward(AdapterOutboundService outbound, string entityId)
        {
            _outbound = outbound;
            _entityId = entityId;
            // Throws when the setting is missing or not an integer, so the service can't be built
            // without it.
            IntervalInSeconds = int.Parse(ConfigurationManager.AppSettings["IntervalInSeconds"]);
            // CreateDirectory does nothing for folders that already exist, so a restart is
            // harmless; a missing path setting makes it throw.
            foreach (var path in new[] { GetMessageStorePath(), GetErrorStorePath(), GetLogStorePath() })
                Directory.CreateDirectory(path);
        }

        public int IntervalInSeconds { get; set; }

        /// <summary>
        /// Stores the assembled, unencrypted message with its type, sender (the configured entity where it has no header),
        /// conversation and destination.
        /// </summary>
        public void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId)
        {
            var document = MessageBuilder.AssembleMessage(message.Payload, messageType);
            // The incoming header supplies only the sender; type, destination and conversation
            // come from the parameters.
            var senderId = message.Header == null ? _entityId : message.Header.SenderId;
            // A fresh Guid becomes both the message id and the file name, so storing the same
            // prescription twice gives two files, and both are sent.
            var stored = new DorvafenAdapterMessage { Header = new DorvafenAdapterMessageHeader(messageType, senderId, destinationId, Guid.NewGuid().ToString(), conversationId), Payload = document.OuterXml };
            var filename = Path.Combine(GetMessageStorePath(), stored.Header.MessageId + ".xml");
            using (var file = File.Create(filename))
                Serializer.WriteObject(file, stored);
            LogActivity(MessageBuilder.ExtractSCID(document), GuidOf(document), ActivityType.Stored, filename, null);
        }

        public void LogActivity(string prescriptionScid, string prescriptionGuid, ActivityType activityType, string filename, string errorMessage)
        {
            // Each line holds the local time in sortable form, then the activity, SCID, GUID, file
            // name and error text, separated by tabs; null values become empty fields.
            lock (_logLock)
                File.AppendAllText(Path.Combine(GetLogStorePath(), "activity.log"), string.Join("\t", DateTime.Now.ToString("s"), activityType, prescriptionScid, prescriptionGuid, filename, errorMessage) + Environment.NewLine);
        }

        public bool IsMessagesToForward()
        {
            // Any file counts, whatever its extension.
            return Directory.EnumerateFiles(GetMessageStorePath()).Any();
        }

        public bool IsDorvafenGatewayAvailable(string senderNo)
        {
            // the adapter's own entry always comes first; the gateway's follow when it was reached
            return _outbound.PingWithSenderId(senderNo).Count > 1;
        }

        /// <summary>
        /// Sends each stored message as SendDorvafenMessageWithSenderId does: a sent one is removed, a failed one moves to the error store.
        /// </summary>
        public void ForwardMessages()
        {
            // GetFiles takes a snapshot, so files stored during a pass wait for the next one.
            foreach (var filename in Directory.GetFiles(GetMessageStorePath()))
            {
                // Declared outside the try so the catch can still log them; they stay null when
                // reading or assembling failed.
                string scid = null, guid = null;
                try
                {
                    DorvafenAdapterMessage stored;
                    using (var file = File.OpenRead(filename))
                        stored = (DorvafenAdapterMessage)Serializer.ReadObject(file);
                    var header = stored.Header;
                    var document = MessageBuilder.AssembleMessage(stored.Payload, header.MessageType);
                    scid = MessageBuilder.ExtractSCID(document);
                    guid = GuidOf(document);
                    Guid conversationId;
                    // An unparseable conversation id is not an error: it leaves conversationId at
                    // default(Guid), and the message is still sent.
                    Guid.TryParse(header.ConversationId, out conversationId);
                    // The assembled document is passed as the message, so the outbound service
                    // assembles it again for this message type.
                    _outbound.SendDorvafenMessageWithSenderId(document, header.MessageType, conversationId, header.SenderId, header.DestinationId);
                    // The file is deleted only after a send that didn't throw, so a crash between
                    // the two steps sends the message again on a later pass.
                    File.Delete(filename);
                    LogActivity(scid, guid, ActivityType.SendCompleted, filename, null);
                }
                catch (Exception ex)
                {
                    var errorFilename = Path.Combine(GetErrorStorePath(), Path.GetFileName(filename));
                    // Moving the file keeps it out of later passes; if the move throws, that
                    // exception leaves the loop, and the remaining files wait for the next tick.
                    File.Move(filename, errorFilename);
                    LogActivity(scid, guid, ActivityType.SendFailed, errorFilename, ex.Message);
                }
            }
        }

        public string GetMessageStorePath()
        {
            return ConfigurationManager.AppSettings["MessageStorePath"];
        }

        public string GetErrorStorePath()
        {
            return ConfigurationManager.AppSettings["ErrorStorePath"];
        }

        public string GetLogStorePath()
        {
            return ConfigurationManager.AppSettings["LogStorePath"];
        }

        static string GuidOf(XmlDocument document)
        {
            // Matches any element named GUID in any namespace anywhere in the document and takes
            // the first in document order; returns null when there is none.
            var node = document.SelectSingleNode(@".//*[local-name()='GUID']");
            return node == null ? null : node.InnerText;
        }
    }
}
