/*
 * Runs each injected agent on its own thread and wraps its work in monitoring start and stop
 * calls. Start hands every agent to the thread builder with the Monitoring factory. The monitoring
 * service can call Restart, which is registered in the constructor, to restart one agent by its
 * type full name. One cancellation token source is shared by all runs, so Stop or Dispose cancels
 * every agent at once, and a run started later gets an already-cancelled token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;

namespace Belvevik.Guardian.Contracts.Builders
{
    internal class GuardianThreadBuilder : IGuardianThreadBuilder
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IEnumerable<IGuardianAgent> _agents;
        private readonly IGuardianMonitoring _monitoring;
        private readonly IGuardianLogging _logging;
        private readonly IThreadBuilder _threadBuilder;
        private bool _disposedValue;

        public GuardianThreadBuilder(IEnumerable<IGuardianAgent> agents,
            IGuardianMonitoring monitoring,
            IGuardianLogging logging,
            IThreadBuilder threadBuilder)
        {
            // A null agent list becomes empty, so Start does nothing instead of throwing.
            _agents = agents ?? new IGuardianAgent[] { };
            _monitoring = monitoring;
            _logging = logging;
            _threadBuilder = threadBuilder;
            _cancellationTokenSource = new CancellationTokenSource();

            // Registers Restart with the monitoring service, so a reset command arriving there can
            // restart an agent; monitoring must not be null here.
            _monitoring.AddEventReset(Restart);
        }

        public void Start(string serviceName)
        {
            foreach (IGuardianAgent agent in _agents)
            {
                _logging.Debug(nameof(GuardianThreadBuilder), $"Starting Agent {agent.Name}");
                _threadBuilder.TryAdd(agent, Monitoring);
                _logging.Debug(nameof(GuardianThreadBuilder), $"Started Agent  {agent.Name}");
            }
        }

        public bool Restart(string agentName)
        {
            try
            {
                // Matches on the agent's type full name, the same key ThreadBuilder uses for
                // threads, not on agent.Name; no match returns false.
                var agent = _agents.FirstOrDefault(a => string.Equals(a.GetType().FullName, agentName));

                if (agent == null)
                {
                    return false;
                }

                _threadBuilder.Restart(agent, Monitoring, message => _logging.Debug(nameof(GuardianThreadBuilder), message));
                return true;
            }
            catch (Exception ex)
            {
                // Restart errors are logged and reported as false instead of reaching the
                // monitoring caller.
                _logging.TrackException(nameof(GuardianThreadBuilder), ex);
                return false;
            }
        }

        public void Stop(string serviceName)
        {
            // Cancelling first lets agents that watch the token exit before the thread builder
            // interrupts and joins their threads.
            _cancellationTokenSource.Cancel();
            _threadBuilder.Stop(message => _logging.Info(nameof(GuardianThreadBuilder), message));
            _logging.Success(nameof(GuardianThreadBuilder), "Todos trabalhos finalizados.");
        }

        #region IDisposable Pattern

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue)
            {
                return;
            }

            if (disposing)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
            }

            _disposedValue = true;
        }
        #endregion

        #region Actions

        /// <summary>
        /// Builds one agent's thread body: start monitoring without awaiting it, run the agent on
        /// the shared token, then block on StopAsync even if Execute throws.
        /// </summary>
        private Action Monitoring(IGuardianAgent agent)
        {
            return () =>
            {
                try
                {
                    _monitoring.StartAsync(agent, _cancellationTokenSource.Token);
                    agent.Execute(_cancellationTokenSource.Token);
                }
                finally
                {

                    _monitoring.StopAsync(agent, _cancellationTokenSource.Token).Wait();

                }
            };
        }
        #endregion
    }
}
