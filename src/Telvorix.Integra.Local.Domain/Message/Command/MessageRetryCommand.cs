/*
 * Command that carries the message ids to retry. It runs MessageRetryValidation against itself,
 * and MessageRetryHandler throws IntegraException when that fails.
 */
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Message.Validation;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageRetryCommand : Command<MessageRetryModel>
    {
        public MessageRetryCommand(MessageRetryModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new MessageRetryValidation().Validate(this));
    }
}
