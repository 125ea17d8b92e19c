/*
 * Command that carries a message to send to the web. IsValid runs MessageSendToWebValidation
 * against this command instead of passing an empty result.
 */
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Message.Validation;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageSendToWebCommand : Command<MessageSendModel>
    {
        public MessageSendToWebCommand(MessageSendModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new MessageSendToWebValidation().Validate(this));
    }
}
