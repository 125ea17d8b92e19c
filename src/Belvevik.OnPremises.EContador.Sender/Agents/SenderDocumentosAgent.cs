/*
 * Polls the document integration service in a loop until cancellation. Any exception from a pass
 * becomes a log entry so the loop survives, and each pass ends with a fixed one-second wait.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;

namespace Belvevik.OnPremises.EContador.Sender.Agents
{
    public class SenderDocumentosAgent : IGuardianAgent
    {
        private readonly ILogging _logging;
        private readonly object _lockObj = new object();
        /// <summary>
        /// Fixed one-second pause. Because it is readonly and positive, the check in Execute never
        /// skips the wait.
        /// </summary>
        private readonly int _nextSleepMillisecondsTimeout = 1000;
        private readonly IIntegracaoDocumentoAppService _integracaoDocumentoAppService;


        public SenderDocumentosAgent(ILogging logging, IIntegracaoDocumentoAppService integracaoDocumentoAppService)
        {
            _logging = logging;
            _integracaoDocumentoAppService = integracaoDocumentoAppService;
        }

        public string Name => "Agent que faz o envio dos documentos para o e-Contador";

        public void Execute(CancellationToken cancellationToken)
        {
            _logging.Debug(nameof(SenderDocumentosAgent), "Start agent");

            while (cancellationToken.IsCancellationRequested == false)
            {
                // Locks a per-instance object that stays held during the wait, so whole cycles are
                // serialised if Execute runs on more than one thread.
                lock (_lockObj)
                {

                    try
                    {
                        _integracaoDocumentoAppService.Execute(cancellationToken);
                    }
                    catch (Exception e)
                    {
                        // A failed pass is only logged, and the same work is attempted again after
                        // the pause.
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
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            try
            {
                _logging.Info(Name, $"Aguardando {_nextSleepMillisecondsTimeout} milissegundos...");
                // Not token-aware: a cancellation raised mid-wait is seen only after the full
                // second. An interrupt ends the wait early and is swallowed below.
                Thread.Sleep(_nextSleepMillisecondsTimeout);
            }
            catch (ThreadInterruptedException) { }
        }
    }
}
