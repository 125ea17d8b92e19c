/*
 * Runs the stuck-message recovery service as a guarded background agent, switched by the
 * CouchdbServiceMonitorEnabled setting named in its attribute. Execute(token) links the host
 * token, registers the auto-reset event and the token's wait handle through SetSleepWaitHandlers,
 * then enters the inherited Execute(). ExecuteInternal runs one recovery pass and then sets a
 * 30-minute next-sleep value.
 */
using Belvevik.Guardian.Contracts.Args;
using Belvevik.Guardian.Contracts.Interfaces;
using System;
using System.Threading;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Receiver.Agents
{
    /// <summary>
    /// Agent to execute recovery.
    /// </summary>
    [GuardianServiceMonitor(nameof(AppConfig.CouchdbServiceMonitorEnabled))]
    public class ReceiverMessageStuckRecoveryAgent : IntegraServiceAgent, IGuardianAgent
    {
        private readonly IMessageStuckRecoveryAppService _service;
        /// <summary>
        /// 30 minutes is 1,800,000 ms, well inside int range, so Convert.ToInt32 cannot overflow
        /// here.
        /// </summary>
        private readonly int _intervalMilliseconds = Convert.ToInt32(TimeSpan.FromMinutes(30).TotalMilliseconds);

        /// <summary>
        /// Class constructor.
        /// </summary>
        public ReceiverMessageStuckRecoveryAgent(IMessageStuckRecoveryAppService service)
        {
            _service = service;
        }


        /// <summary>
        /// Nome do serviço.
        /// </summary>
        public string Name => nameof(ReceiverMessageStuckRecoveryAgent);

        /// <summary>
        /// Executa o serviço.
        /// </summary>
        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);

            Execute();
        }

        /// <summary>
        /// Executa o <see cref="IMessageStuckRecoveryAppService"/>.
        /// </summary>
        protected override void ExecuteInternal()
        {
            try
            {
                _service.Execute(CancellationToken);
            }
            catch (Exception e)
            {
                IntegraLogger.Instance.Error(GetType().Name, e);
                // Rethrows after logging, so a failed pass never reaches the line below and
                // NextSleepMillisecondsTimeout keeps its previous value.
                throw;
            }

            NextSleepMillisecondsTimeout = _intervalMilliseconds;
        }
    }
}
