using Dorvafen.ScriptExchange.DataContracts;

namespace dorvaFen.Adapter.Comms
{
    public class DorvafenAdapterMessageBundle
    {
        /// <summary>
        /// unencrypted generating internal message
        /// </summary>
        DorvafenAdapterMessage Raw { get; set; }

        /// <summary>
        /// encrypted internal message
        /// </summary>
        DorvafenAdapterMessage Encrypted { get; set; }

        public DorvafenAdapterMessageBundle()
        {
           
        }

    }
}
