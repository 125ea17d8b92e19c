/*
 * Dequeues received messages and runs their plugin actions on a background agent. The constructor
 * validates WebAdmEndpoint, subscribes to MessageToPluginReceived and builds one
 * MessagePluginDequeueVM that every pass reuses. ExecuteInternal runs the dequeue service
 * synchronously and sets the idle sleep value from AppConfig. When a message arrives, the event
 * handler notifies the dequeue service and cancels the current or next sleep. Dispose removes the
 * subscription taken in the constructor.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Receiver
{
    /// <summary>
    /// Thread para executar as ações de plugin do receive a partir da fila.
    /// </summary>
    public class ReceiverActionPluginAgent : IntegraServiceAgent, IGuardianAgent
    {
        /// <summary>
        /// Set when WebAdmEndpoint is not an absolute URI. The agent then skips subscribing and
        /// leaves the services and the view model null.
        /// </summary>
        private readonly bool _initError;
        private readonly IMessageReceivedEventListenerAppService _messageReceivedEventListenerAppService;
        private readonly IMessagePluginDequeueAppService _messagePluginDequeueAppService;
        private readonly MessagePluginDequeueVM _messagePluginDequeueVM;
        private bool _disposedValue;

        public ReceiverActionPluginAgent(IMessageReceivedEventListenerAppService messageReceivedEventListenerAppService, IMessagePluginDequeueAppService messagePluginDequeueAppService)
        {
            if (!Uri.TryCreate(AppConfig.Instance.WebAdmEndpoint, UriKind.Absolute, out var admEndpoint))
            {
                // Não interrompe para manter o serviço disponível para as outras threads.
                IntegraLogger.Instance.Error(GetType().Name, "WebAdmEndpoint não configurado.");
                _initError = true;
            }

            // The event subscription and the view model both depend on a valid endpoint, so they
            // are created only when validation passed. The ?. in the handler covers the case where
            // they were not created.
            if (!_initError)
            {
                _messageReceivedEventListenerAppService = messageReceivedEventListenerAppService;
                _messageReceivedEventListenerAppService.MessageToPluginReceived += MessageReceivedEventListenerAppService_MessageToPluginReceived;

                _messagePluginDequeueAppService = messagePluginDequeueAppService;

                _messagePluginDequeueVM = new MessagePluginDequeueVM()
                {
                    JwtTokenOptions = AppConfig.Instance.JwtTokenOptions,
                    AdmEndpoint = admEndpoint,
                    PluginPaths = AppConfig.Instance.GetPluginDirectories(),
                    DefaultThreadsNumber = AppConfig.Instance.ReceiveActionPluginAgentThreads,
                    CancellationToken = CancellationToken
                };
            }
        }

        public string Name => nameof(ReceiverActionPluginAgent);

        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);

            Execute();
        }

        /// <summary>
        /// The base disposal runs first. _disposedValue makes the unsubscribe happen at most once
        /// even if Dispose is called repeatedly, and the null check covers an agent whose
        /// constructor never subscribed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!_disposedValue)
            {
                if (disposing && _messageReceivedEventListenerAppService != null)
                {
                    _messageReceivedEventListenerAppService.MessageToPluginReceived -= MessageReceivedEventListenerAppService_MessageToPluginReceived;
                }
                _disposedValue = true;
            }
        }

        protected override void ExecuteInternal()
        {
            // Together with BlockNextSleepCancelation, an int.MaxValue ms sleep value (about 24.8
            // days) parks the agent on every pass.
            if (_initError)
            {
                // Se não foi possível inicializar, trava a thread permanentemente
                NextSleepMillisecondsTimeout = int.MaxValue;
                BlockNextSleepCancelation();
                return;
            }

            try
            {
                _messagePluginDequeueAppService.Execute(_messagePluginDequeueVM).GetAwaiter().GetResult();
                NextSleepMillisecondsTimeout = AppConfig.Instance.NoActionSleepMillisecondsTimeout;
                // Re-enables sleep cancelation after a successful pass, so an arrival event can
                // again cut the idle wait short.
                UnblockNextSleepCancelation();
            }
            catch (Exception e)
            {
                IntegraLogger.Instance.Error(GetType().Name, "Erro ao executar fila de plugin.", e);
                throw;
            }
        }

        private void MessageReceivedEventListenerAppService_MessageToPluginReceived(object sender, EventArgs e)
        {
            _messagePluginDequeueAppService?.NotifyNewItemsArrived();
            CancelCurrentOrNextSleep();
        }
    }
}
