/*
 * Holds the Database name of a queue database for a cache update.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class QueueDatabaseMarkCacheForUpdateModel
    {
        public string Database { get; set; }
    }
}
