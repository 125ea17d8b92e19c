/*
 * Contract that sends a MessageSendApiPayloadModel and returns the batch item results.
 */
using System.Collections.Generic;
using Telvorix.Integra.Local.Domain.Contracts.Model.API;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IMessageSendRepository
    {
        IEnumerable<MessageBatchItemResultModel> Send(MessageSendApiPayloadModel payload);
    }
}
