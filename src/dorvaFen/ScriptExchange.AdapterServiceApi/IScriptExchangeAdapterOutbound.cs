/*
 * Declares the adapter's outbound WCF service contract for generating SCIDs, sending messages,
 * pinging and reading the adapter version. Each operation fixes its request and reply SOAP action
 * URIs and names ServiceFault as the detail type of its typed fault. Generating, sending and
 * pinging each come in a second form that also takes a sender id. The contract holds no state and
 * sets no call order.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter
{
    /// <summary>
    /// This namespace is the XML namespace of the contract's messages, so changing it breaks
    /// existing clients.
    /// </summary>
    [ServiceContract(Namespace = "http://gateway.example/integration/v1")]
    public interface IScriptExchangeAdapterOutbound
    {

        /// <summary>
        /// Action and ReplyAction must match the values that clients send and expect, and the v1
        /// suffix is part of each URI.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        String GenerateSCID();

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        String GenerateSCIDWithSenderId(String senderid);

        /// <summary>
        /// The payload is typed Object, so the serializer must know its runtime type, for example
        /// as a known type.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        DorvafenAdapterMessage SendDorvafenMessage(Object message, String messagetype, Guid conversationid, String destinationid);

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        DorvafenAdapterMessage SendDorvafenMessageWithSenderId(Object message, String messagetype, Guid conversationid, String senderid, String destinationid);

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        List<PingResult> Ping();

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        List<PingResult> PingWithSenderId(String senderId);

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        AdapterVersion GetAdapterVersion();

    }
}
