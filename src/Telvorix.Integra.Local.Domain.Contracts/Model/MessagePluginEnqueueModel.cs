/*
 * Wraps the messages to place on plugin queues.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessagePluginEnqueueModel
    {
        public IEnumerable<MessageModel> Messages { get; set; }
    }
}
