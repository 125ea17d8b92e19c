/*
 * Sends employees and then their contracts in each pass of a cancellable loop. Between passes it
 * pauses for a length taken from the IntegracaoFuncionarioTimeOut setting. Exceptions from either
 * service are logged, and the loop continues with the next pass.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;


namespace Belvevik.OnPremises.EContador.Sender.Agents
{
    public class SenderFuncionariosAgent : IGuardianAgent
    {
        private readonly ILogging _logging;
        private readonly IIntegracaoFuncionariosAppService _integracaoFuncionariosAppService;
        private readonly IIntegracaoContratosAppService _integracaoContratosAppService;
        private readonly IConfigBuilder _configBuilder;
        private readonly object _lockObj = new object();
        /// <summary>
        /// Default of 1000 ms, handed to TryParse with the raw setting in the constructor; the
        /// result replaces it.
        /// </summary>
        private int _nextSleepMillisecondsTimeout = 1000;

        public SenderFuncionariosAgent(ILogging logging, IIntegracaoFuncionariosAppService integracaoFuncionariosAppService, IIntegracaoContratosAppService integracaoContratosAppService, IConfigBuilder configBuilder)
        {
            _logging = logging;
            _integracaoFuncionariosAppService = integracaoFuncionariosAppService;
            _integracaoContratosAppService = integracaoContratosAppService;
            _configBuilder = configBuilder;
            _nextSleepMillisecondsTimeout = _configBuilder.TryParse(_configBuilder.GetByName("IntegracaoFuncionarioTimeOut"), _nextSleepMillisecondsTimeout);
        }

        public string Name => "Agent que faz o envio dos funcionários e contratos para o e-Contador";

        public void Execute(CancellationToken cancellationToken)
        {
            _logging.Debug(nameof(SenderFuncionariosAgent), "Start agent");

            while (cancellationToken.IsCancellationRequested == false)
            {
                lock (_lockObj)
                {

                    try
                    {
                        // Employees run first. If this call throws, the contracts call below is
                        // skipped for this pass, and both run again on the next pass.
                        _integracaoFuncionariosAppService.Execute(cancellationToken);
                        // Contracts run only after the employee service returns normally within
                        // the same pass.
                        _integracaoContratosAppService.Execute(cancellationToken);
                    }
                    catch (Exception e)
                    {
                        _logging.TrackException(Name, e);
                    }

                    // With a configured value of 0 or below, passes follow each other with no
                    // wait.
                    if (_nextSleepMillisecondsTimeout > 0)
                    {
                        Sleep(cancellationToken);
                    }
                }
            }
        }
        private void Sleep(CancellationToken cancellationToken)
        {
            // If the token was cancelled during the pass, this returns at once, and the while
            // condition then ends the loop without sleeping.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            try
            {
                _logging.Info(Name, $"Aguardando {_nextSleepMillisecondsTimeout} milissegundos...");
                // Ignores the token. An interrupt ends the wait early, and the swallowed exception
                // lets the loop continue.
                Thread.Sleep(_nextSleepMillisecondsTimeout);
            }
            catch (ThreadInterruptedException) { }
        }
    }
}
