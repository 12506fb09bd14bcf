/*
 * Exposes the outbound send, SCID, ping and version operations as one shared service object and
 * routes each call to a DirectAdapter chosen by sender id. Adapters are created on first use and
 * cached under a lock for the life of the service. Each is built with the shared binding name,
 * certificate provider and health id code, but with its own sender id. Operations without a sender
 * id use the configured entity id, so they share that entity's adapter with the WithSenderId calls
 * that pass it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Interfaces;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Comms.Helpers;

namespace CertAssistService
{
    /// <summary>
    /// The service that prescribing software calls. A sender id is an entity id; each has its own DirectAdapter.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AdapterOutboundService : IScriptExchangeAdapterOutbound
    {
        /// <summary>
        /// Keyed by sender id with the default case-sensitive comparer, so ids that differ only in
        /// case get separate adapters; entries are never removed.
        /// </summary>
        readonly Dictionary<string, DirectAdapter> _adapters = new Dictionary<string, DirectAdapter>();
        readonly string _bindingName;
        readonly ICertificateProvider _certProvider;
        readonly string _entityId;
        readonly string _healthId;

        public AdapterOutboundService(string bindingName, ICertificateProvider certProvider, string entityId, string healthId)
        {
            _bindingName = bindingName;
            _certProvider = certProvider;
            _entityId = entityId;
            _healthId = healthId;
        }

        /// <summary>
        /// The check and the insert happen under one lock, so concurrent calls on the single
        /// instance build at most one adapter per sender id; a null sender id makes the dictionary
        /// throw ArgumentNullException.
        /// </summary>
        public DirectAdapter GetAdapter(string senderId)
        {
            lock (_adapters)
            {
                DirectAdapter adapter;
                if (!_adapters.TryGetValue(senderId, out adapter))
                    _adapters[senderId] = adapter = new DirectAdapter(_bindingName, _certProvider, senderId, _healthId);
                return adapter;
            }
        }

        public string GenerateSCID()
        {
            return GenerateSCIDWithSenderId(_entityId);
        }

        public string GenerateSCIDWithSenderId(string senderid)
        {
            return GetAdapter(senderid).GenerateSCID();
        }

        public DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, Guid conversationid, string destinationid)
        {
            return SendDorvafenMessageWithSenderId(message, messagetype, conversationid, _entityId, destinationid);
        }

        public DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid)
        {
            // Any failure, including one while assembling the message, is rethrown as the
            // exception ServiceFaultHelper returns for E99017; GenerateSCID and Ping have no such
            // wrapping.
            try
            {
                return GetAdapter(senderid).SendDorvafenMessage(MessageBuilder.AssembleMessage(message, messagetype), messagetype, conversationid, destinationid);
            }
            catch (Exception ex)
            {
                throw ServiceFaultHelper.HandleException(ex, ErrorCodes.E99017, ErrorMessages.E99017);
            }
        }

        public List<PingResult> Ping()
        {
            return PingWithSenderId(_entityId);
        }

        public List<PingResult> PingWithSenderId(string senderId)
        {
            return GetAdapter(senderId).Ping();
        }

        public AdapterVersion GetAdapterVersion()
        {
            // Reports the assembly version of the library that holds DirectAdapter, not of this
            // service, as the four-part string from Version.ToString.
            return new AdapterVersion { Version = typeof(DirectAdapter).Assembly.GetName().Version.ToString() };
        }
    }
}
