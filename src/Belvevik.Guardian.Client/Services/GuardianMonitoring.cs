/*
 * Logs agent start and stop and lets callers restart an agent by name through reset handlers
 * registered with AddEventReset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Telvorix.Core.Domain.ValueObjects;

namespace Belvevik.Guardian.Client.Services
{
    /// <summary>
    /// Monitoramento local dos agentes: registra início e fim no log e reinicia um agente pelo nome
    /// </summary>
    public class GuardianMonitoring : IGuardianMonitoring
    {
        private readonly IGuardianLogging _logging;
        private readonly List<Func<string, bool>> _onReset = new List<Func<string, bool>>();

        public GuardianMonitoring(IGuardianLogging logging)
        {
            _logging = logging;
        }

        public Task StartAsync(IGuardianAgent guardianAgent, CancellationToken cancellationToken)
        {
            // Info is the lowest logging level, so these lines reach the file only when Log:Level
            // is 1 or lower.
            _logging.Info(nameof(GuardianMonitoring), $"Agente {guardianAgent.Name} iniciado.");
            return Task.CompletedTask;
        }

        public Task StopAsync(IGuardianAgent guardianAgent, CancellationToken cancellationToken)
        {
            _logging.Info(nameof(GuardianMonitoring), $"Agente {guardianAgent.Name} finalizado.");
            return Task.CompletedTask;
        }

        public void AddEventReset(Func<string, bool> onReset)
        {
            _onReset.Add(onReset);
        }

        public Result Reset(string clientName)
        {
            // Handlers run in registration order and the first that returns true ends the search;
            // with no handler, or none accepting the name, the result carries the failure message.
            return _onReset.Any(onReset => onReset(clientName)) ? new Result() : new Result($"Agente {clientName} não reiniciado.");
        }
    }
}
