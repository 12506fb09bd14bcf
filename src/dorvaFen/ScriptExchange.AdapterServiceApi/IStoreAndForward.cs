/*
 * Declares the adapter's store-and-forward contract. Only StoreMessage and the three path getters
 * carry OperationContract, so only they are exposed over WCF. The logging call, the forwarding
 * checks and calls, and the interval are reached only through the interface directly.
 */
using System;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter
{
    [ServiceContract(Namespace = "http://gateway.example/integration/v1")]
    public interface IStoreAndForward
    {
        
        /// <summary>
        /// Here the conversation id is a string, unlike the outbound send, which takes a Guid.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId);

        /// <summary>
        /// This is not a service operation, and its activity kind comes from ActivityType.
        /// </summary>
        void LogActivity(String prescriptionScid, String prescriptionGuid, ActivityType activityType, String filename, String errorMessage);
        bool IsMessagesToForward();
        bool IsDorvafenGatewayAvailable(String senderNo);
        void ForwardMessages();
        /// <summary>
        /// Interval time in seconds to forward request
        /// </summary>
        int IntervalInSeconds { get; set; }

        /// <summary>
        /// Each path getter is a WCF operation with its own action URIs and ServiceFault.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetMessageStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetMessageStorePath:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        string GetMessageStorePath();
        
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetErrorStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetErrorStorePath:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        string GetErrorStorePath();

        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetLogStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetLogStorePath:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        string GetLogStorePath();

    }
}
