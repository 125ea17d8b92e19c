/*
 * Bundles a batch of messages to send with one config object shared by the whole batch.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageAddForSendingCompleteVM
    {
        public IEnumerable<MessageAddForSendingVM> Data { get; set; }
        public MessageAddForSendingConfigVM Config { get; set; }
    }
}
