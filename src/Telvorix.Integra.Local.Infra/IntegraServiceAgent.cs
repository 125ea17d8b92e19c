using System;
using System.Net;
using System.Threading;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Base dos agentes (trabalhos em thread) dos serviços do Integra: repete ExecuteInternal até o cancelamento,
    /// registra e sobrevive às suas exceções, e entre uma execução e outra dorme NextSleepMillisecondsTimeout ou até
    /// um dos wait handles ser sinalizado. Quando WaitForCouchDBExecution, só executa com o CouchDB respondendo.
    /// </summary>
    public abstract class IntegraServiceAgent : IDisposable
    {
        private const int ErrorSleepMillisecondsTimeout = 10_000;
        private const int CouchDBRetryMillisecondsTimeout = 5_000;
        private const int CouchDBRequestMillisecondsTimeout = 5_000;

        // O token do agente existe desde a construção: quem o copia antes da execução também vê o cancelamento.
        private readonly CancellationTokenSource _agentCancellationTokenSource = new CancellationTokenSource();
        private CancellationToken _cancellationToken;
        private CancellationTokenRegistration _cancellationTokenRegistration;
        private WaitHandle[] _sleepWaitHandlers;
        private volatile bool _nextSleepCancelationBlocked;
        private bool _disposed;

        protected IntegraServiceAgent()
        {
            _cancellationToken = _agentCancellationTokenSource.Token;
        }

        /// <summary>
        /// Token da execução. Ao ser trocado, o cancelamento do novo token cancela também o token do agente.
        /// </summary>
        protected CancellationToken CancellationToken
        {
            get => _cancellationToken;
            set
            {
                _cancellationTokenRegistration.Dispose();
                _cancellationToken = value;
                if (value != _agentCancellationTokenSource.Token)
                    _cancellationTokenRegistration = value.Register(() => _agentCancellationTokenSource.Cancel());
            }
        }

        protected AutoResetEvent SleepWaitAutoResetEvent { get; } = new AutoResetEvent(false);

        protected int NextSleepMillisecondsTimeout { get; set; }

        protected virtual bool WaitForCouchDBExecution => true;

        protected void SetSleepWaitHandlers(params WaitHandle[] waitHandlers)
        {
            _sleepWaitHandlers = waitHandlers;
        }

        /// <summary>
        /// Faz CancelCurrentOrNextSleep não ter efeito (a próxima espera vai até o fim).
        /// </summary>
        protected void BlockNextSleepCancelation() => _nextSleepCancelationBlocked = true;

        protected void UnblockNextSleepCancelation() => _nextSleepCancelationBlocked = false;

        /// <summary>
        /// Acorda o agente se está dormindo; se está executando, a próxima espera termina de imediato.
        /// </summary>
        protected void CancelCurrentOrNextSleep()
        {
            if (!_nextSleepCancelationBlocked)
                SleepWaitAutoResetEvent.Set();
        }

        protected abstract void ExecuteInternal();

        /// <summary>
        /// Laço do agente, até o CancellationToken ser cancelado.
        /// </summary>
        protected void Execute()
        {
            while (!CancellationToken.IsCancellationRequested)
            {
                var failed = false;
                try
                {
                    if (WaitForCouchDBExecution && !IsCouchDBAvailable())
                    {
                        Sleep(CouchDBRetryMillisecondsTimeout);
                        continue;
                    }

                    ExecuteInternal();
                }
                catch (ThreadInterruptedException)
                {
                    continue;
                }
                catch (OperationCanceledException) when (CancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception e)
                {
                    IntegraLogger.Instance.Error(GetType().Name, "Erro na execução do agente.", e);
                    failed = true;
                }

                if (CancellationToken.IsCancellationRequested)
                    break;

                var timeout = NextSleepMillisecondsTimeout;
                Sleep(failed && timeout < ErrorSleepMillisecondsTimeout ? ErrorSleepMillisecondsTimeout : timeout);
            }

            IntegraLogger.Instance.Info(GetType().Name, "Agente finalizado.");
        }

        /// <summary>
        /// Executa o agente no serviço (IntegraService) com o token dado.
        /// </summary>
        internal void Run(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
            if (_sleepWaitHandlers == null)
                SetSleepWaitHandlers(SleepWaitAutoResetEvent, CancellationToken.WaitHandle);
            Execute();
        }

        private void Sleep(int millisecondsTimeout)
        {
            if (millisecondsTimeout <= 0)
                return;

            var handlers = _sleepWaitHandlers ?? new[] { SleepWaitAutoResetEvent, CancellationToken.WaitHandle };
            try
            {
                WaitHandle.WaitAny(handlers, millisecondsTimeout);
            }
            catch (ThreadInterruptedException)
            {
                // Thread interrompida na parada do serviço: o laço verifica o cancelamento.
            }
        }

        private bool IsCouchDBAvailable()
        {
            var server = IntegraServiceAgentConfig.Instance.CouchDbServer;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(server);
                request.Timeout = CouchDBRequestMillisecondsTimeout;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException e) when (e.Response != null)
            {
                // Respondeu (por exemplo 401 sem credenciais): o servidor está no ar.
                e.Response.Dispose();
                return true;
            }
            catch (WebException e)
            {
                IntegraLogger.Instance.Warning(GetType().Name, $"CouchDB indisponível em {server}: {e.Message}");
                return false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                _cancellationTokenRegistration.Dispose();
                _agentCancellationTokenSource.Cancel();
            }

            _disposed = true;
        }
    }
}
