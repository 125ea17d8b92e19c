/*
 * Command that carries messages pulled from the web, whose PulledMessages MessageAddPullingHandler
 * stores. IsValid adds no rules of its own.
 */
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageAddPullingCommand : Command<MessageAddPullingModel>
    {
        public MessageAddPullingCommand(MessageAddPullingModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
