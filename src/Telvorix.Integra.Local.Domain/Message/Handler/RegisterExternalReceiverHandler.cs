/*
 * Registers a receiver by passing the command's id and name to
 * IReceiverProcessingRepository.RegisterReceiver.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class RegisterExternalReceiverHandler : CommandHandler<RegisterExternalReceiverCommand>
    {
        private readonly IReceiverProcessingRepository _repository;

        public RegisterExternalReceiverHandler(IBusHandler bus, IReceiverProcessingRepository repository)
            : base(bus)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public override Task Handle(RegisterExternalReceiverCommand message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            // The call runs synchronously before the completed task is returned, so repository
            // errors throw from Handle directly. The id and name are not checked here.
            _repository.RegisterReceiver(message.ReceiverId, message.ReceiverName);

            return Task.FromResult(0);
        }
    }
}
