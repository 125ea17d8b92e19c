/*
 * Contract for adding a string message to a named queue asynchronously.
 */
using System.Threading.Tasks;

namespace Telvorix.Core.Domain.Interfaces.Queue
{
    public interface IQueueManager
    {
        Task AddMessageAsync(string queueName, string message);
    }
}
