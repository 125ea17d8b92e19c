/*
 * Periodically clears the plugin pools held in memory. Each pass calls the cleaner service once
 * and then sets a fixed next-sleep value of 30,000 ms (30 s). Execute(token) links the host token
 * and registers the wait handles before entering the inherited Execute().
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Receiver
{
    /// <summary>
    /// Thread para realizar a limpeza dos pools de plugins armazenados na memória.
    /// </summary>
    public class ReceiverActionPluginPoolCleanerAgent : IntegraServiceAgent, IGuardianAgent
    {
        private const int SleepMillisecondsTimeout = 30000;

        private readonly IMessagePluginMemoryPoolsCleanerAppService _appService;

        public ReceiverActionPluginPoolCleanerAgent(IMessagePluginMemoryPoolsCleanerAppService appService)
        {
            _appService = appService;
        }

        public string Name => nameof(ReceiverActionPluginPoolCleanerAgent);

        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);

            Execute();
        }

        protected override void ExecuteInternal()
        {
            try
            {
                _appService.Execute();
                NextSleepMillisecondsTimeout = SleepMillisecondsTimeout;
            }
            catch (Exception e)
            {
                IntegraLogger.Instance.Error(GetType().Name, "Erro ao executar limpeza de pools de plugin.", e);
                // Rethrows after logging, so a failed pass never reaches the line that sets the
                // next-sleep value and the previous value stays in place.
                throw;
            }
        }
    }
}
