/*
 * Handles LogInitializeDurationCommand by passing its four values straight to
 * IReceiverProcessingRepository.LogInitializeDuration.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class LogInitializeDurationHandler : CommandHandler<LogInitializeDurationCommand>
    {
        private readonly IReceiverProcessingRepository _repository;

        public LogInitializeDurationHandler(IBusHandler bus, IReceiverProcessingRepository repository)
            : base(bus)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public override Task Handle(LogInitializeDurationCommand message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            // The repository call runs synchronously, so the work is done before the completed
            // Task.FromResult(0) returns. Its exceptions throw from Handle itself rather than from
            // an awaited task.
            _repository.LogInitializeDuration(message.ReceiverId, message.Plugin, message.Grouper, message.StartDateTime);

            return Task.FromResult(0);
        }
    }
}
