/*
 * Runs the forecast-vacation integration in a loop until the token is cancelled. Each pass first
 * calls the service's ExecuteAutomacao, then its Execute, logs any exception, and waits before
 * repeating. The wait starts at 1000 ms and is replaced in the constructor by TryParse applied to
 * the IntegracaoPrevisaoFeriasTimeOut setting.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;

using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;

namespace Belvevik.OnPremises.EContador.Sender.Agents
{
    public class SenderPrevisaoFeriasAgent : IGuardianAgent
    {
        private readonly ILogging _logging;
        private readonly IIntegracaoPrevisaoFeriasAppService _integracaoPrevisaoFeriasAppService;
        private readonly IConfigBuilder _configBuilder;

        public string Name => "Agent que faz o envio de previsões de férias para o e-Contador";

        private readonly object _lock = new object();
        /// <summary>
        /// Default of 1000 ms, handed to TryParse together with the raw setting value.
        /// </summary>
        private int _nextSleepMilisecondsTimeout = 1000;

        // ReSharper disable once TooManyDependencies
        public SenderPrevisaoFeriasAgent(ILogging logging, IIntegracaoPrevisaoFeriasAppService integracaoPrevisaoDeFeriasAppService, IConfigBuilder configBuilder)
        {
            _logging = logging;
            _integracaoPrevisaoFeriasAppService = integracaoPrevisaoDeFeriasAppService;
            _configBuilder = configBuilder;

            _nextSleepMilisecondsTimeout = _configBuilder.TryParse(_configBuilder.GetByName("IntegracaoPrevisaoFeriasTimeOut"), _nextSleepMilisecondsTimeout);
        }

        public void Execute(CancellationToken cancellationToken)
        {
            _logging.Debug(nameof(SenderPrevisaoFeriasAgent), "Start agent");

            while (cancellationToken.IsCancellationRequested == false)
            {
                // The lock is held through the whole pass and wait, so parallel Execute calls on
                // one instance queue behind it.
                lock (_lock)
                {
                    try
                    {
                        ExecuteIntegration(cancellationToken);
                    }
                    catch (Exception e)
                    {
                        // Logged and swallowed, so both steps are tried again after the wait.
                        DealWithException(e);
                    }

                    SleepIfNeeded(cancellationToken);
                }
            }
        }

        private void ExecuteIntegration(CancellationToken cancellationToken)
        {
            // Runs before Execute. If it throws, Execute is skipped for this pass and control
            // jumps to the catch in the loop.
            _integracaoPrevisaoFeriasAppService.ExecuteAutomacao(cancellationToken);
            // Reached only when ExecuteAutomacao returned normally.
            _integracaoPrevisaoFeriasAppService.Execute(cancellationToken);
        }

        private void DealWithException(Exception ex)
        {
            _logging.TrackException(Name, ex);
        }

        private void Sleep(CancellationToken cancellationToken)
        {
            // Cancellation seen here ends the cycle without waiting. A cancellation that arrives
            // during Thread.Sleep still waits out the full interval.
            if (cancellationToken.IsCancellationRequested)
                return;

            try
            {
                _logging.Info(Name, $"Aguardando {_nextSleepMilisecondsTimeout} milissegundos...");
                Thread.Sleep(_nextSleepMilisecondsTimeout);
            }
            catch (ThreadInterruptedException) { }
        }
        private void SleepIfNeeded(CancellationToken cancellationToken)
        {
            // No wait at all when the configured value is 0 or less.
            if (_nextSleepMilisecondsTimeout > 0)
            {
                Sleep(cancellationToken);
            }
        }
    }
}
