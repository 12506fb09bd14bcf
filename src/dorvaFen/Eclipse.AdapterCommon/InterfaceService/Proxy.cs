namespace dorvaFen.Adapter.Comms.InterfaceService {
    using System;
    using Dorvafen.ScriptExchange.DataContracts;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://gateway.example/integration/v1", ConfigurationName="InterfaceService.IInterfaceService")]
    internal interface IInterfaceService {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:Ping:v1:Request", ReplyAction="urn:Dorvafen:Gateway:Ping:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IInterfaceService/PingServiceFaultFault", Name="" +
            "ServiceFault")]
        Dorvafen.ScriptExchange.DataContracts.PingResult[] Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:AdapterVersionAudit:v1:Request", ReplyAction="urn:Dorvafen:Gateway:AdapterVersionAudit:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IInterfaceService/AdapterVersionAuditServiceFaultFa" +
            "ult", Name="ServiceFault")]
        Dorvafen.ScriptExchange.DataContracts.OperationResult AdapterVersionAudit(string entityId, Dorvafen.ScriptExchange.DataContracts.AdapterVersion adapterVersionInformation);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Request", ReplyAction="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IInterfaceService/ReceiveDorvafenMessageServiceFaultFa" +
            "ult", Name="ServiceFault")]
        Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage requestMessage);
    }
}
