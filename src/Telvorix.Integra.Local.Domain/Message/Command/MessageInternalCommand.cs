/*
 * Command over the same pulled-messages model as MessageAddPullingCommand, plus a predicate that
 * MessageInternalHandler uses to pick which pulled messages are internal.
 */
using System;
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageInternalCommand : Command<MessageAddPullingModel>
    {
        public MessageInternalCommand(MessageAddPullingModel entity) : base(entity)
        {
        }

        public Func<MessageModel, bool> IsInternalCommand { get; set; }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
