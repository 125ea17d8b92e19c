/*
 * Background agent that uploads queued messages. Each cycle runs the dequeue service once, then
 * sleeps until the idle timeout or until a message event cuts the sleep short. The constructor
 * checks both endpoints and, for the password grant, BelvevikNumeroCol. Any failure is logged,
 * sets the next sleep to int.MaxValue and flags _initError, and then no event is subscribed and no
 * request model is built. Otherwise the agent subscribes to MessageToSendReceived and builds one
 * MessageSendDequeueVM that is reused for every cycle. Execute links the host token and the wait
 * handles before handing over to the base Execute.
 */
using System;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Infra;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;

namespace TelvoRix.Integra.Local.Sender
{
    public class SenderAgent : IntegraServiceAgent, IGuardianAgent
    {
        private readonly MessageSendDequeueVM _messageSendDequeueVM;
        private readonly IMessageSendDequeueAppService _messageSendDequeueAppService;
        private readonly IMessageSendEventListenerAppService _messageSendEventListenerAppService;
        /// <summary>
        /// When true, _messageSendDequeueVM and _messageSendDequeueAppService stay null. That is
        /// why ExecuteInternal tests this flag before anything else.
        /// </summary>
        private readonly bool _initError;
        private bool _disposedValue;


        public SenderAgent(IMessageSendEventListenerAppService messageSendEventListenerAppService,
            IMessageSendDequeueAppService messageSendDequeueAppService)
        {
            // UriKind.Absolute rejects the empty default and relative paths. The three checks do
            // not stop at the first failure, so every missing setting is logged.
            if (!Uri.TryCreate(AppConfig.Instance.WebSenderEndpoint, UriKind.Absolute, out var webSenderEndpointUri))
            {
                IntegraLogger.Instance.Error(GetType().Name, "WebSenderEndpoint não configurado.");
                NextSleepMillisecondsTimeout = int.MaxValue;
                _initError = true;
            }

            if (!Uri.TryCreate(AppConfig.Instance.WebAdmEndpoint, UriKind.Absolute, out var webAdmEndpointUri))
            {
                IntegraLogger.Instance.Error(GetType().Name, "WebAdmEndpoint não configurado.");
                NextSleepMillisecondsTimeout = int.MaxValue;
                _initError = true;
            }


            // BelvevikNumeroCol is required only for the password grant. Other grant types may
            // leave it empty.
            if (AppConfig.Instance.JwtTokenOptions.GrantType == JwtTokenGrantType.Password
                && string.IsNullOrEmpty(AppConfig.Instance.BelvevikNumeroCol))
            {
                IntegraLogger.Instance.Error(GetType().Name, "BelvevikNumeroCol não configurado.");
                NextSleepMillisecondsTimeout = int.MaxValue;
                _initError = true;
            }

            // This is assigned even when initialization fails, which lets Dispose check the field
            // for null on its own.
            _messageSendEventListenerAppService = messageSendEventListenerAppService;

            if (!_initError)
            {
                _messageSendEventListenerAppService.MessageToSendReceived += MessageSendEventListenerAppService_MessageToSendReceived;
                _messageSendDequeueVM = new MessageSendDequeueVM
                {
                    JwtTokenOptions = AppConfig.Instance.JwtTokenOptions,
                    NumeroCol = AppConfig.Instance.BelvevikNumeroCol,
                    Endpoint = webSenderEndpointUri,
                    AdmEndpoint = webAdmEndpointUri,
                    BatchMaxBytes = AppConfig.Instance.WebSenderUploadBatchMaxBytes,
                    BatchMaxItems = AppConfig.Instance.WebSenderUploadBatchMaxItems,
                    CancellationToken = CancellationToken
                };
                _messageSendDequeueAppService = messageSendDequeueAppService;
            }
        }

        public string Name => "SenderAgent";

        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            // The sleep can end either when the auto-reset event is signalled or when the linked
            // token is cancelled.
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);
            Execute();
        }

        protected override void Dispose(bool disposing)
        {
            // _disposedValue ensures the handler is removed at most once, even if Dispose runs
            // again.
            base.Dispose(disposing);
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (_messageSendEventListenerAppService != null)
                    {
                        _messageSendEventListenerAppService.MessageToSendReceived -= MessageSendEventListenerAppService_MessageToSendReceived;
                    }
                }

                _disposedValue = true;
            }
        }

        protected override void ExecuteInternal()
        {
            // With bad configuration the agent parks. It uses the maximum sleep and blocks
            // cancellation, so message events cannot wake it into a cycle that cannot run.
            if (_initError)
            {
                NextSleepMillisecondsTimeout = int.MaxValue;
                BlockNextSleepCancelation();
                return;
            }

            try
            {
                // The asynchronous call is waited on synchronously. Any failure reaches the catch
                // block, which logs it and rethrows it to the caller.
                _messageSendDequeueAppService.Execute(_messageSendDequeueVM).GetAwaiter().GetResult();
                // After a successful cycle the next sleep is the idle timeout (30_000 ms), and
                // early wake-up by events is allowed again.
                NextSleepMillisecondsTimeout = AppConfig.Instance.NoActionSleepMillisecondsTimeout;
                UnblockNextSleepCancelation();

            }
            catch (Exception e)
            {
                IntegraLogger.Instance.Error(GetType().Name, "Erro ao executar fila de plugin.", e);
                throw;
            }
        }


        /// <summary>
        /// A new message ends the current or next sleep, so the next cycle starts without waiting
        /// out the 30-second timeout.
        /// </summary>
        private void MessageSendEventListenerAppService_MessageToSendReceived(object sender, EventArgs e)
        {
            CancelCurrentOrNextSleep();
        }
    }
}
