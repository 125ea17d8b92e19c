/*
 * Command that carries a processing model plus a receiver id and a thread cap, both set after
 * construction. IsValid adds no rules, so a zero or negative ThreadsMax is not rejected here.
 */
using System;
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageProcessingStartCommand : Command<MessageProcessingModel>
    {
        public MessageProcessingStartCommand(MessageProcessingModel entity) : base(entity)
        {
        }

        public Guid ReceiverId { get; set; }

        public int ThreadsMax { get; set; }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
