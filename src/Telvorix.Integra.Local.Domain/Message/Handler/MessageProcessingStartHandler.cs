/*
 * Opens a message's entry in the receiver processing record, using the receiver id, the message
 * entity and the thread limit from the command. A null command throws. A command that fails
 * IsValid is logged through LogError and dropped.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessageProcessingStartHandler : CommandHandler<MessageProcessingStartCommand>
    {
        private readonly IReceiverProcessingRepository _repository;

        public MessageProcessingStartHandler(IBusHandler bus, IReceiverProcessingRepository repository)
            : base(bus)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public override Task Handle(MessageProcessingStartCommand message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            // The repository is not called for an invalid command, and the task still completes
            // normally.
            if (!message.IsValid())
            {
                LogError(message);
                return Task.FromResult(0);
            }

            _repository.Start(message.ReceiverId, message.Entity, message.ThreadsMax);

            return Task.FromResult(0);
        }
    }
}
