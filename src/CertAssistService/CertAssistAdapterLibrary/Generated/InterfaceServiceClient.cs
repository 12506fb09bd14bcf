namespace dorvaFen.Adapter.Comms.InterfaceService
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Diagnostics;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class InterfaceServiceClient : System.ServiceModel.ClientBase<IInterfaceService>, IInterfaceService {
        
        public InterfaceServiceClient() {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InterfaceServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Dorvafen.ScriptExchange.DataContracts.PingResult[] Ping() {
            return base.Channel.Ping();
        }
        
        public Dorvafen.ScriptExchange.DataContracts.OperationResult AdapterVersionAudit(string entityId, Dorvafen.ScriptExchange.DataContracts.AdapterVersion adapterVersionInformation) {
            return base.Channel.AdapterVersionAudit(entityId, adapterVersionInformation);
        }
        
        public Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage requestMessage) {
            return base.Channel.ReceiveDorvafenMessage(requestMessage);
        }
    }
}
