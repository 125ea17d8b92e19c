/*
 * Queue contract extending IQueueManager with bulk enqueueing of string messages, reading a single
 * message, and recreating an empty queue given a minimal MB size.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Queue;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IIntegraQueueRepository : IQueueManager
    {
        Task AddMessageBulkAsync(string queueName, IEnumerable<string> messages);
        Task<string> GetMessageAsync(string queueName);
        Task RecreateIfEmptyAsync(string queueName, int purgeQueuesMinimalMBSize);
    }
}
