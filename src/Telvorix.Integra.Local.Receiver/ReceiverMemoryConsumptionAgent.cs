/*
 * Reports the current process's memory consumption once a minute. The first pass sends nothing and
 * only sets the one-minute sleep, so the first report comes one interval after the agent starts.
 * Later passes call the reporting service and set the same interval.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Receiver
{
    /// <summary>
    /// Thread para publicar o consumo de memória atual.
    /// </summary>
    public class ReceiverMemoryConsumptionAgent : IntegraServiceAgent, IGuardianAgent
    {
        private readonly IMemoryConsumptionEventListenerAppService _appService;
        /// <summary>
        /// One minute is 60,000 ms.
        /// </summary>
        private readonly int _sleepMillisecondsTimeout = Convert.ToInt32(TimeSpan.FromMinutes(1).TotalMilliseconds);

        /// <summary>
        /// Read and cleared only by ExecuteInternal. Once it is false it is never set back, so the
        /// skipped report happens once per agent instance.
        /// </summary>
        private bool _isFirstPass = true;

        public ReceiverMemoryConsumptionAgent(IMemoryConsumptionEventListenerAppService appService)
        {
            _appService = appService;
        }

        public string Name => nameof(ReceiverMemoryConsumptionAgent);

        public void Execute(CancellationToken cancellationToken)
        {
            CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken).Token;
            SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);

            Execute();
        }

        protected override void ExecuteInternal()
        {
            if (_isFirstPass)
            {
                NextSleepMillisecondsTimeout = _sleepMillisecondsTimeout;
                _isFirstPass = false;
                return;
            }

            try
            {
                _appService.SendComsuptionFromCurrentProccess();

                NextSleepMillisecondsTimeout = _sleepMillisecondsTimeout;
            }
            catch (Exception e)
            {
                IntegraLogger.Instance.Error(GetType().Name, "Erro enviar dados de consumo de memória para o Health.", e);
                // Rethrows after logging. The sleep value set by the previous pass is kept.
                throw;
            }
        }
    }
}
