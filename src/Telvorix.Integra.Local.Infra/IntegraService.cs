/*
 * Ties the service lifecycle to agent threads. OnStart asks the subclass for agents and runs each
 * agent's loop on its own background thread, all sharing one cancellation token. OnStop cancels
 * that token, wakes and waits for the threads, then disposes the agents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Serviço do windows do Integra (o da API): executa em threads os agentes de CreateServiceAgents enquanto o
    /// serviço está no ar; EventListenersCancellationToken é cancelado na parada.
    /// </summary>
    public abstract class IntegraService : ServiceBase
    {
        private const int AgentStopMillisecondsTimeout = 10_000;

        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private List<Thread> _threads = new List<Thread>();
        private List<IntegraServiceAgent> _agents = new List<IntegraServiceAgent>();

        protected CancellationToken EventListenersCancellationToken => _cancellationTokenSource.Token;

        protected abstract IEnumerable<IntegraServiceAgent> CreateServiceAgents();

        protected override void OnStart(string[] args)
        {
            // After a stop the source stays cancelled, so a restart without this new source would
            // see its agents exit at once.
            if (_cancellationTokenSource.IsCancellationRequested)
                _cancellationTokenSource = new CancellationTokenSource();

            // The token is copied to a local, so each thread's lambda keeps the token of this
            // start.
            var cancellationToken = _cancellationTokenSource.Token;
            _agents = (CreateServiceAgents() ?? Enumerable.Empty<IntegraServiceAgent>()).ToList();
            _threads = _agents.Select(agent => new Thread(() => agent.Run(cancellationToken))
            {
                IsBackground = true,
                Name = agent.GetType().FullName
            }).ToList();

            _threads.ForEach(thread => thread.Start());
            IntegraLogger.Instance.Info(ServiceName, $"Serviço iniciado com {_agents.Count} agente(s).");
        }

        protected override void OnStop()
        {
            // Cancel comes first, so an agent woken by Interrupt sees cancellation and leaves its
            // loop.
            _cancellationTokenSource.Cancel();
            foreach (var thread in _threads)
            {
                thread.Interrupt();
                // The wait is up to 10 s per thread, one after another. With three stuck agents
                // the stop can take about 30 s.
                thread.Join(AgentStopMillisecondsTimeout);
            }

            // Agents are disposed even when their thread did not end within the timeout.
            _agents.ForEach(agent => agent.Dispose());
            IntegraLogger.Instance.Info(ServiceName, "Serviço finalizado.");
        }

        internal void StartInteractive(string[] args) => OnStart(args);

        internal void StopInteractive() => OnStop();
    }
}
