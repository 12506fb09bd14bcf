/*
 * Wraps one cached WCF channel to the interface service for one entity and uses it for pings,
 * version audits and message sends. Each remote call takes _channelLock, calls AcquireChannel to
 * create the channel or replace an unusable one, and makes the call. It then calls ReleaseChannel,
 * which keeps the channel under keep-alive or closes it. On failure the channel is aborted and
 * RenewFactory rebuilds the factory, fetching the entity certificate from the provider again.
 * Sends are prepared by MessageBuilder first, and the gateway's reply is processed by
 * MessageBuilder afterwards.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text;
using System.Xml;
using Dorvafen.ScriptExchange.DataContracts;
using System.Security.Cryptography.X509Certificates;
using dorvaFen.Adapter.Common.Helpers;
using ErrorMessages = dorvaFen.Adapter.Common.ErrorMessages;
using dorvaFen.Adapter.Common.Interfaces;
using dorvaFen.Adapter.Comms.InterfaceService;
using dorvaFen.Adapter.Comms.Helpers;

namespace dorvaFen.Adapter.Comms
{
    public class DirectAdapter
    {
        ChannelFactory<IInterfaceService> _serviceFactory;
        /// <summary>
        /// Null until the first call and after each release that discards the channel; otherwise
        /// the same channel is reused across calls.
        /// </summary>
        IInterfaceService _serviceChannel;
        ICertificateProvider _certProvider;
        string _bindingName;
        string _entityId;
        string _healthId;
        /// <summary>
        /// When false, every successful call closes the channel, so the next call opens a new one.
        /// </summary>
        private readonly bool _useKeepAlive;
        /// <summary>
        /// Guards creation, use and teardown of both the channel and the factory, which failure
        /// paths replace.
        /// </summary>
        readonly Object _channelLock = new Object();

        public DirectAdapter(string bindingName, ICertificateProvider certProvider,  string entityId, string healthId, bool useKeepAlive = true)
        {
            _certProvider = certProvider;
            _entityId = entityId;
            _healthId = healthId;
            _useKeepAlive = useKeepAlive;
            _bindingName = bindingName;
            // The factory is built eagerly, so the provider must be able to supply the certificate
            // for this entity at construction time.
            _serviceFactory = CommsFactory.CreateFactory<IInterfaceService>(bindingName, certProvider.GetEntityCertificate(_entityId));
        }

        public string EntityId
        {
            get { return _entityId; }
        }

        /// <summary>
        /// Keeps the type from being built from outside without a binding, provider and ids.
        /// </summary>
        private DirectAdapter(){}

        public List<PingResult> Ping()
        {
            return Ping(_entityId);
        }

        public string GenerateSCID()
        {
            // The id is the health id, then the entity id, then a random sequence, then a checksum
            // over all of those. For example, with "H", "E" and "R1" the checksum is computed over
            // "HER1" and appended.
            var scid = new StringBuilder();
            scid.Append(_healthId);
            scid.Append(_entityId);
            scid.Append(MessageBuilder.GenerateRandomSequence());
            scid.Append(MessageBuilder.GetCheckSum(scid.ToString().ToCharArray()));
            return scid.ToString();
        }

        /// <summary>
        /// A MessageSecurityException is retried exactly once: the first failure calls back in with
        /// tryHarder set, and a second failure is rethrown. Any other exception is logged and
        /// swallowed.
        /// </summary>
        private List<PingResult> Ping(string entityId, bool tryHarder = false)
        {
            var ret = new List<PingResult>();
            //always add the ping for ourself
            ret.Add(new PingResult(string.Format("{0} - {1}",ServiceName.Adapter, entityId),true));
            try
            {
                lock (_channelLock)
                {
                    AcquireChannel();
                    // The service's results are added only if the remote call returns, so a failed
                    // ping leaves just the local entry.
                    ret.AddRange(_serviceChannel.Ping());
                }
                // Called outside the lock because ReleaseChannel takes _channelLock itself.
                ReleaseChannel();

                LogOperationComplete(entityId, "Ping");

            }
            catch (MessageSecurityException mex)
            {
                // The failed channel is aborted and the factory renewed before the retry, so the
                // retry runs on a new channel.
                ReleaseChannel(true);
                if (mex.InnerException != null)
                    LogOperationInfo(entityId, "Ping", "MessageSecurityException detected with inner exception " + mex.InnerException.Message);
                if (!tryHarder)
                {
                    LogOperationInfo(entityId, "Ping", "MessageSecurityException detected... trying harder one more time...");
                    return Ping(entityId, true);
                }
                LogOperationInfo(entityId, "Ping", "MessageSecurityException detected... already tried harder.  bailing out...");
                throw;
            }
            catch (Exception exp)
            {
                ReleaseChannel(true);
                var restMsg = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}", ErrorMessages.E99030, entityId, exp.Message, exp.Source);
                LogHelper.WriteException(exp, restMsg);

            }
            // When a non-security error was swallowed, the list holds only the adapter's own
            // entry.
            return ret;
        }

        public DorvafenAdapterMessage SendDorvafenMessage(XmlDocument assembledMessage, string messageType, Guid conversationId, string destinationId)
        {
            DorvafenAdapterMessage encryptedMessage = null;
            // If preparation throws before the id is set, the failure log shows "?".
            var scid = "?";
            try
            {
                LogOperationStarting(_entityId, "SendDorvafenMessage", messageType);

                // Encrypts and wraps the assembled XML for the destination and reports the
                // generated message id through scid.
                encryptedMessage = MessageBuilder.PrepareMessageForSend(assembledMessage, messageType, conversationId, _entityId, _healthId, destinationId, _certProvider, out scid);
                var receipt = DoMessageSend(encryptedMessage);

                LogOperationComplete(_entityId, "SendDorvafenMessage " + scid, messageType);
                
                return receipt;
            }
            catch
            {
                // Only logs here; the channel has already been aborted inside DoMessageSend if the
                // send itself failed.
                LogOperationFailed(_entityId, "SendDorvafenMessage " + scid, messageType);
                
                throw;
            }
        }
        
        public void AdapterVersionAudit(AdapterVersion adapterVersion)
        {
            try
            {
                OperationResult result;
                lock (_channelLock)
                {
                    AcquireChannel();
                    result = _serviceChannel.AdapterVersionAudit(_entityId, adapterVersion);
                }
                // A non-success status becomes an exception carrying the first error entry's code
                // and description. The catch below then aborts the channel.
                if (result.Status != OperationResultType.Success)
                    throw new Exception(string.Format("{0}. The audit failed for User Entity {1}. The error description is:\r\n{2} - {3}", ErrorMessages.E99032, _entityId, result.ErrorList[0].Code, result.ErrorList[0].Description));
                ReleaseChannel();
            }
            catch (Exception)
            {
                ReleaseChannel(true);
                throw;
            }
        }

        DorvafenAdapterMessage DoMessageSend(DorvafenAdapterMessage assembledMessage)
        {
            try
            {
                DorvafenAdapterMessage response;
                lock (_channelLock)
                {
                    AcquireChannel();
                    response = _serviceChannel.ReceiveDorvafenMessage(assembledMessage);
                }
                // Runs outside the lock. It receives the response by ref, so the processed reply
                // can differ from the one the service returned.
                MessageBuilder.ProcessGatewayResponse(assembledMessage,_certProvider, ref response);
                // We have to release and reacquire after we process a synchronous response
                // We also have to release if we are not supposed to keep the channel for multiple messages
                ReleaseChannel();
                return response;
            }
            catch (Exception exp)
            {
                LogHelper.WriteException(exp, "Error Sending Message.");
                ReleaseChannel(true);
                throw;
            }
        }


        /// <summary>
        /// Callers hold _channelLock while this runs. A channel in any state other than Opened is
        /// aborted and replaced from a renewed factory.
        /// </summary>
        void AcquireChannel()
        {
            if (_serviceChannel == null)
            {
                _serviceChannel = _serviceFactory.CreateChannel();
                LogHelper.WriteInfo("ServiceChannel is null.  Channel Aquired.");
            }
            else
            {
                var icomm = (IClientChannel)_serviceChannel;
                if (icomm.State != CommunicationState.Opened)
                {
                    icomm.Abort();
                    RenewFactory();
                    _serviceChannel = _serviceFactory.CreateChannel();
                    LogHelper.WriteInfo("ServiceChannel not in correct state.  Aborted and Re-aquired");               
                }
            }
        }

        /// <summary>
        /// With useAbort, the channel is aborted, the factory renewed and the reference cleared.
        /// Without it and with keep-alive on, nothing happens and the open channel is kept for the
        /// next call.
        /// </summary>
        void ReleaseChannel(bool useAbort = false)
        {
            if (_serviceChannel != null)
            {
                lock (_channelLock)
                {
                    if (useAbort)
                    {
                        ((IClientChannel)_serviceChannel).Abort();
                        RenewFactory();
                        _serviceChannel = null;
                    }
                    else if(!_useKeepAlive)
                    {
                        ((IClientChannel)_serviceChannel).Close();
                        _serviceChannel = null;
                    }
                }
            }
        }

        /// <summary>
        /// If the Live webservice is several seconds unavailable then you may get very weird exceptions.  This easy-to-abuse
        /// method is used to clear the connection so that the next up is a new connection.  Stupid, but effective.
        /// </summary>
        public void ResetConnection()
        {
            // Returns without locking when nothing is cached; otherwise it aborts and renews
            // exactly as a failed call does.
            if (_serviceChannel == null)
                return;
            try
            {
                lock (_channelLock)
                {
                    ((IClientChannel)_serviceChannel).Abort();
                    RenewFactory();
                    _serviceChannel = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a reset never interrupts the caller.
                LogHelper.WriteException(ex, "Error on ResetConnection");
            }
        }

        /// <summary>
        /// Under Mono, aborting a channel disposes its factory's inner channel factory: later channels need a new factory.
        /// </summary>
        void RenewFactory()
        {
            // Replaces the field with a new factory and reads the entity certificate from the
            // provider again.
            _serviceFactory = CommsFactory.CreateFactory<IInterfaceService>(_bindingName, _certProvider.GetEntityCertificate(_entityId));
        }

        private void LogOperationComplete(string entityId, string operation, string messageType = "NA")
        {
            // A null entity id is written as "null?" so the log line still forms.
            LogHelper.WriteInfo(String.Format("COMPLETED {0} with entityId {1} and msgType {2}", operation, entityId ?? "null?", messageType));
        }
        private void LogOperationStarting(string entityId, string operation, string messageType = "NA")
        {
            LogHelper.WriteInfo(String.Format("STARTING {0} with entityId {1} and msgType {2}", operation, entityId ?? "null?", messageType));
        }
        private void LogOperationFailed(string entityId, string operation, string messageType = "NA")
        {
            LogHelper.WriteInfo(String.Format("FAILED {0} with entityId {1} and msgType {2}", operation, entityId ?? "null?", messageType));
        }
        private void LogOperationInfo(string entityId, string operation, string message)
        {
            LogHelper.WriteInfo(String.Format("{0} - {1} {2}", operation, entityId ?? "null?", message));
        }
    
    }
}
