namespace dorvaFen.Adapter.Comms.UpdateService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AutoUpdateType", Namespace="http://schemas.datacontract.org/2004/07/ManagementServiceHost")]
    public enum AutoUpdateType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Adapter = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Management = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://gateway.example/integration/v1", ConfigurationName="UpdateService.IUpdateService")]
    public interface IUpdateService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/Echo", ReplyAction="http://gateway.example/integration/v1/IUpdateService/EchoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/EchoServiceFaultFault", Name="" +
            "ServiceFault")]
        string Echo(string message);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/UpdateAvailable", ReplyAction="http://gateway.example/integration/v1/IUpdateService/UpdateAvailableResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/UpdateAvailableServiceFaultFau" +
            "lt", Name="ServiceFault")]
        dorvaFen.Adapter.Comms.UpdateService.UpdateInfo UpdateAvailable(string currentThumbPrint, string entityId, string currentVersion, dorvaFen.Adapter.Comms.UpdateService.AutoUpdateType type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/DorvafenCertificateUpdateAvailable", ReplyAction="http://gateway.example/integration/v1/IUpdateService/DorvafenCertificateUpdateAvailableRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/DorvafenCertificateUpdateAvailableServic" +
            "eFaultFault", Name="ServiceFault")]
        dorvaFen.Adapter.Comms.UpdateService.UpdateInfo DorvafenCertificateUpdateAvailable(string currentThumbPrint);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/LogMessage", ReplyAction="http://gateway.example/integration/v1/IUpdateService/LogMessageResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/LogMessageServiceFaultFault", Name="" +
            "ServiceFault")]
        void LogMessage(string currentThumbPrint, string entityId, string area, string message, int typeId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://gateway.example/integration/v1/IUpdateService/LogUpdateAttempt", ReplyAction="http://gateway.example/integration/v1/IUpdateService/LogUpdateAttemptResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://gateway.example/integration/v1/IUpdateService/LogUpdateAttemptServiceFaultFault", Name="" +
            "ServiceFault")]
        void LogUpdateAttempt(string currentThumbPrint, string entityId, dorvaFen.Adapter.Comms.UpdateService.AutoUpdateType type, int response);
    }
}
