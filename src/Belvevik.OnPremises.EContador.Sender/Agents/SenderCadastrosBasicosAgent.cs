/*
 * Repeatedly runs the basic-registration sender service until the token is cancelled. Any
 * exception from a pass is logged, and every pass is followed by a fixed one-second pause.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;

using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;

namespace Belvevik.OnPremises.EContador.Sender.Agents
{
    public class SenderCadastrosBasicosAgent : IGuardianAgent
    {
        private readonly ILogging _logging;
        private readonly ISenderAppService _senderAppService;
        private readonly object lockObj = new object();
        /// <summary>
        /// Readonly and fixed at 1000 ms, so the positive check in Execute always passes and every
        /// pass is followed by a one-second wait.
        /// </summary>
        private readonly int _nextSleepMillisecondsTimeout = 1000;

        public SenderCadastrosBasicosAgent(ILogging logging, ISenderAppService senderAppService)
        {
            _logging = logging;
            _senderAppService = senderAppService;
        }

        public string Name => "Agent que faz o envio dos cadastros básicos para o e-Contador";

        public void Execute(CancellationToken cancellationToken)
        {
            _logging.Debug(nameof(SenderCadastrosBasicosAgent), "Start agent");

            while (cancellationToken.IsCancellationRequested == false)
            {
                // The lock is held through both the send and the wait, so concurrent Execute calls
                // on one instance take turns one full cycle at a time.
                lock (lockObj)
                {

                    try
                    {
                        _senderAppService.Execute(cancellationToken);
                    }
                    catch (Exception e)
                    {
                        // Logging instead of rethrowing lets the next pass retry after the wait.
                        _logging.TrackException(Name, e);
                    }

                    if (_nextSleepMillisecondsTimeout > 0)
                    {
                        Sleep(cancellationToken);
                    }
                }
            }
        }
        private void Sleep(CancellationToken cancellationToken)
        {
            // Skipping the wait once cancelled lets the loop exit at once instead of a second
            // later.
            if (cancellationToken.IsCancellationRequested)
                return;

            try
            {
                _logging.Info(Name, $"Aguardando {_nextSleepMillisecondsTimeout} milissegundos...");
                Thread.Sleep(_nextSleepMillisecondsTimeout);
            }
            catch (ThreadInterruptedException) { }
        }
    }
}
