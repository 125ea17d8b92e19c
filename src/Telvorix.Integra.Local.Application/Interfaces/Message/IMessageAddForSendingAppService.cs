/*
 * Sends a complete add-for-sending view model asynchronously and returns a sequence of
 * MessageBatchItemResultVM items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessageAddForSendingAppService
    {
        Task<IEnumerable<MessageBatchItemResultVM>> Send(MessageAddForSendingCompleteVM vm);
    }
}
