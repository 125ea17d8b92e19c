/*
 * Command that carries a message result update. IsValid runs MessageUpdateResultValidation over
 * this command instead of passing an empty result.
 */
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Message.Validation;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageUpdateResultCommand : Command<MessageUpdateResultModel>
    {
        public MessageUpdateResultCommand(MessageUpdateResultModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new MessageUpdateResultValidation().Validate(this));
    }
}
