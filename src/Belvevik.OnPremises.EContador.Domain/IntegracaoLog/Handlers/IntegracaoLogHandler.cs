/*
 * Handles IntegracaoLogCommand by adding the command's LogIntegracao entity to the log repository,
 * reporting a missing command or a failing add through the logger instead of throwing. The handler
 * opens and commits no transaction itself.
 */
using System;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Handlers
{
    public class IntegracaoLogHandler : CommandHandler<IntegracaoLogCommand>
    {
        private readonly ILogging _logging;
        private string _typeName;
        private readonly ILogIntegracaoRepository _logIntegracaoRepository;

        public IntegracaoLogHandler(
            IBusHandler bus,
            ILogging logging,
            ILogIntegracaoRepository logIntegracaoRepository)
            : base(bus)
        {
            _typeName = "IntegracaoLogHandler";
            _logging = logging;
            _logIntegracaoRepository = logIntegracaoRepository;
        }

        public override Task Handle(IntegracaoLogCommand message)
        {
            // The exception is built only to be tracked, never thrown, and the task completes with
            // false.
            if (message == null)
            {
                var exception = new ArgumentException(_typeName + " is required.");
                _logging.TrackException(_typeName, exception);
                return Task.FromResult(false);
            }

            try
            {

                _logIntegracaoRepository.Add(message.Entity);
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Only the message text is tracked here, unlike the null case, which passes the
                // exception object.
                _logging.TrackException(_typeName, ex.Message);
                return Task.FromResult(false);
            }
        }
    }
}
