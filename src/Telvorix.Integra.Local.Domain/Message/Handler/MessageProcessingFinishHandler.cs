/*
 * Closes a message's entry in the receiver processing record, using the receiver id, message id,
 * success flag and messages from the command. A null command throws. A command that fails IsValid
 * is logged through the base LogError and dropped without touching the repository.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessageProcessingFinishHandler : CommandHandler<MessageProcessingFinishCommand>
    {
        private readonly IReceiverProcessingRepository _repository;

        public MessageProcessingFinishHandler(IBusHandler bus, IReceiverProcessingRepository repository)
            : base(bus)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public override Task Handle(MessageProcessingFinishCommand message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            // Invalid commands still complete normally, so the caller gets no exception for them.
            if (!message.IsValid())
            {
                LogError(message);
                return Task.FromResult(0);
            }

            _repository.Finish(message.ReceiverId, message.MessageId, message.Success, message.Messages);

            return Task.FromResult(0);
        }
    }
}
