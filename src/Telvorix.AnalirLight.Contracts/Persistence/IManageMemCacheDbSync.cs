/*
 * Contract for pushing items into a cache database and reading them back by type.
 */
using System.Collections.Generic;

namespace Telvorix.AnalirLight.Contracts.Persistence
{
    public interface IManageMemCacheDbSync
    {
        void SyncToCacheDb<T>(IList<T> tItems);
        List<T> FetchFromCacheDb<T>();
    }
}
