/*
 * Defines the WCF data contracts the adapter services exchange: ping results, the
 * header-and-payload adapter message that StoreAndForward also writes to disk, the version,
 * operation results and faults. Only properties marked DataMember are serialised.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dorvafen.ScriptExchange.DataContracts
{
    public enum ServiceName
    {
        Adapter
    }

    public enum OperationResultType
    {
        Success,
        Failure
    }

    [DataContract]
    public class PingResult
    {
        /// <summary>
        /// DataContractSerializer doesn't run constructors when it reads, so deserialised instances
        /// get their values only through the DataMember properties.
        /// </summary>
        public PingResult(string name, bool available)
        {
            Name = name;
            Available = available;
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public bool Available { get; set; }
    }

    [DataContract]
    public class DorvafenAdapterMessage
    {
        /// <summary>
        /// When StoreMessage receives a message with a null header, the sender falls back to the
        /// configured entity.
        /// </summary>
        [DataMember] public DorvafenAdapterMessageHeader Header { get; set; }
        /// <summary>
        /// Holds the message body as a string; stored messages carry the assembled document's
        /// OuterXml.
        /// </summary>
        [DataMember] public string Payload { get; set; }
    }

    [DataContract]
    public class DorvafenAdapterMessageHeader
    {
        /// <summary>
        /// All five arguments are strings, so a swapped pair still compiles and goes unnoticed.
        /// </summary>
        public DorvafenAdapterMessageHeader(string messageType, string senderId, string destinationId, string messageId, string conversationId)
        {
            MessageType = messageType;
            SenderId = senderId;
            DestinationId = destinationId;
            MessageId = messageId;
            ConversationId = conversationId;
        }

        [DataMember] public string MessageType { get; set; }
        [DataMember] public string SenderId { get; set; }
        [DataMember] public string DestinationId { get; set; }
        [DataMember] public string MessageId { get; set; }
        /// <summary>
        /// Kept as a string; StoreAndForward parses it back into the Guid that the send operation
        /// takes.
        /// </summary>
        [DataMember] public string ConversationId { get; set; }
    }

    [DataContract]
    public class AdapterVersion
    {
        [DataMember] public string Version { get; set; }
    }

    [DataContract]
    public class OperationResult
    {
        [DataMember] public OperationResultType Status { get; set; }
        /// <summary>
        /// Stays null unless a caller sets it; nothing here creates the list.
        /// </summary>
        [DataMember] public List<OperationError> ErrorList { get; set; }
    }

    [DataContract]
    public class OperationError
    {
        public OperationError(string code, string description)
        {
            Code = code;
            Description = description;
        }

        [DataMember] public string Code { get; set; }
        [DataMember] public string Description { get; set; }
    }

    [DataContract]
    public class ServiceFault
    {
        public ServiceFault(string code, string message, string detail, string serviceName)
        {
            Code = code;
            Message = message;
            Detail = detail;
            ServiceName = serviceName;
        }

        [DataMember] public string Code { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string Detail { get; set; }
        [DataMember] public string ServiceName { get; set; }
    }
}
