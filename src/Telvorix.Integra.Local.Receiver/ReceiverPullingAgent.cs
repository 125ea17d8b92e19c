/*
 * Pulls messages from the central server into the local receiver, switched by the PullingEnabled
 * setting named in its attribute. The constructor checks WebPostmanEndpoint, WebAdmEndpoint and,
 * for the password grant, BelvevikNumeroCol. Any failure is logged and marks the agent unusable
 * instead of throwing. On success it builds a reusable query and config pair and initializes
 * sequential GUID generation. Each pass calls Pull synchronously: true sets a zero next-sleep
 * value, and false sets the idle timeout from AppConfig.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Args;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Receiver
{
    /// <summary>
    /// Thread para consumir mensagens da integra central (CouchDb)
    /// </summary>
    [GuardianServiceMonitor(nameof(AppConfig.PullingEnabled))]
    internal class ReceiverPullingAgent : IntegraServiceAgent, IGuardianAgent
    {
        private readonly MessagePullingQueryVM _messagePullingQueryVM;
        private readonly MessagePullingQueryConfigVM _messagePullingQueryConfigVM;
        /// <summary>
        /// Any of the three checks can set this flag. All three checks are evaluated, so each
        /// missing setting gets its own log entry.
        /// </summary>
        private readonly bool _initError;
        private readonly IMessagePullingAppService _messagePullingAppService;

        public ReceiverPullingAgent(IMessagePullingAppService messagePullingAppService)
        {
            if (!Uri.TryCreate(AppConfig.Instance.WebPostmanEndpoint, UriKind.Absolute, out var endpoint))
            {
                // Não interrompe para manter o serviço disponível para as outras threads.
                IntegraLogger.Instance.Error(GetType().Name, "WebPostmanEndpoint não configurado.");
                _initError = true;
            }

            if (!Uri.TryCreate(AppConfig.Instance.WebAdmEndpoint, UriKind.Absolute, out var admEndpoint))
            {
                // Não interrompe para manter o serviço disponível para as outras threads.
                IntegraLogger.Instance.Error(GetType().Name, "WebAdmEndpoint não configurado.");
                _initError = true;
            }

            // BelvevikNumeroCol is required only for the password grant type. Other grant types
            // skip this check even when the value is empty.
            if (AppConfig.Instance.JwtTokenOptions.GrantType == JwtTokenGrantType.Password
                && string.IsNullOrEmpty(AppConfig.Instance.BelvevikNumeroCol))
            {
                // Não interrompe para manter o serviço disponível para as outras threads.
                IntegraLogger.Instance.Error(GetType().Name, "BelvevikNumeroCol não configurado.");
                _initError = true;
            }

            if (!_initError)
            {
                _messagePullingQueryVM = new MessagePullingQueryVM();

                _messagePullingQueryConfigVM = new MessagePullingQueryConfigVM()
                {
                    JwtTokenOptions = AppConfig.Instance.JwtTokenOptions,
                    CancellationToken = CancellationToken,
                    Endpoint = endpoint,
                    AdmEndpoint = admEndpoint,
                    NumeroCol = AppConfig.Instance.BelvevikNumeroCol
                };

                // Garante que todos os GUIDs no contexto serão inicializados utilizando a sequência (otimização para o CouchDb)
                GuidInitializationGenerator.Initialize();
            }

            // Assigned even after an init error, unlike the view models. ExecuteInternal returns
            // before using it in that case.
            _messagePullingAppService = messagePullingAppService;
        }


        public string Name => nameof(ReceiverPullingAgent);

        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);

            Execute();
        }

        protected override void ExecuteInternal()
        {
            if (_initError)
            {
                // Se não foi possível inicializar, trava a thread permanentemente
                NextSleepMillisecondsTimeout = int.MaxValue;
                return;
            }

            try
            {
                if (!_messagePullingAppService.Pull(_messagePullingQueryVM, _messagePullingQueryConfigVM).GetAwaiter().GetResult())
                {
                    NextSleepMillisecondsTimeout = AppConfig.Instance.NoActionSleepMillisecondsTimeout;
                    return;
                }

                // A productive pull sets a zero next-sleep value. An empty pull sets the idle
                // timeout instead, which is 30,000 ms by default.
                NextSleepMillisecondsTimeout = 0;
            }
            catch (Exception e)
            {
                IntegraLogger.Instance.Error(GetType().Name, "Erro ao executar pulling.", e);
                throw;
            }
        }
    }
}
