/*
 * Drives the payroll-events integration as a long-running Guardian agent. Each loop pass calls the
 * integration service, logs any exception, and waits a configurable interval before the next pass.
 * The interval is resolved once at construction from the EventosFolhaNetTimeOut setting and is not
 * changed afterwards.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;

namespace Belvevik.OnPremises.EContador.Sender.Agents
{
    public class SenderEventosFolhaNetAgent : IGuardianAgent
    {
        private readonly ILogging _logging;
        private readonly IIntegracaoEventosAppService _appService;
        private readonly IConfigBuilder _configBuilder;

        public string Name => "Agent que faz o integração de eventos para o e-Contador";

        private readonly object _lock = new object();
        /// <summary>
        /// Starts at 3000 ms and is passed as TryParse's second argument in the constructor.
        /// Whatever TryParse returns becomes the wait used by SleepIfNeeded.
        /// </summary>
        private int _nextSleepMilisecondsTimeout = 3000;

        // ReSharper disable once TooManyDependencies
        public SenderEventosFolhaNetAgent(ILogging logging, IIntegracaoEventosAppService appService, IConfigBuilder configBuilder)
        {
            _logging = logging;
            _appService = appService;
            _configBuilder = configBuilder;

            _nextSleepMilisecondsTimeout = _configBuilder.TryParse(_configBuilder.GetByName("EventosFolhaNetTimeOut"), _nextSleepMilisecondsTimeout);
        }

        public void Execute(CancellationToken cancellationToken)
        {
            _logging.Debug(nameof(SenderEventosFolhaNetAgent), "Start agent");

            while (cancellationToken.IsCancellationRequested == false)
            {
                // The pass and the wait both run under this lock, so two threads sharing the
                // instance never overlap cycles.
                lock (_lock)
                {
                    try
                    {
                        ExecuteIntegration(cancellationToken);
                    }
                    catch (Exception e)
                    {
                        // Logged and swallowed so that one failing pass does not end the agent;
                        // the next attempt follows the wait.
                        DealWithException(e);
                    }

                    SleepIfNeeded(cancellationToken);
                }
            }
        }

        private void ExecuteIntegration(CancellationToken cancellationToken)
        {
            _appService.Execute(cancellationToken);
        }

        private void DealWithException(Exception ex)
        {
            _logging.TrackException(Name, ex);
        }

        private void Sleep(CancellationToken cancellationToken)
        {
            // Checked before logging so that a cancelled agent exits without writing a wait
            // message.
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
            // A configured value of 0 or less disables the pause, and the service is called again
            // immediately.
            if (_nextSleepMilisecondsTimeout > 0)
            {
                Sleep(cancellationToken);
            }
        }
    }
}
