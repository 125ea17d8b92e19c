/*
 * Message repository built on IRepository<MessageModel> that spans several databases. It has a
 * legacy name and a name pattern, creates the current database on demand, and deletes the oldest
 * databases while keeping a given count.
 */
using Telvorix.Core.Domain.Interfaces.Repositories;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IMessageRepository : IRepository<MessageModel>
    {
        string DatabaseLegacyName { get; }
        string DatabasePattern { get; }

        string GetCurrentDatabaseName();

        string CreateCurrentDatabaseIfNotExists();

        System.Threading.Tasks.Task DeleteOldestDatabasesAsync(int purgeMessageDataBasesToKeepCount);
    }
}
