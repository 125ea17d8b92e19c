/*
 * Keeps one cached list per element type. SyncToCacheDb serializes the whole list to JSON and
 * stores it through the injected cache repository under the type's name, and FetchFromCacheDb
 * reads it back under the same key.
 */
using System.Collections.Generic;
using Telvorix.AnalirLight.Contracts.Persistence;
using Newtonsoft.Json;

namespace Telvorix.AnalirLight.Persistence
{
    public class CacheSyncManager : Contracts.Persistence.IManageMemCacheDbSync
    {
        private Contracts.Persistence.IProvideCacheRepository cacheRepo;

        public CacheSyncManager(Contracts.Persistence.IProvideCacheRepository cacheRepository)
        {
            this.cacheRepo = cacheRepository;
        }

        public void SyncToCacheDb<T>(IList<T> tItems)
        {
            var bsonVal = JsonConvert.SerializeObject(tItems);
            var key = typeof(T).ToString();
            this.cacheRepo.Set(key, bsonVal);
        }

        public List<T> FetchFromCacheDb<T>()
        {
            var key = typeof(T).ToString();
            var items = this.cacheRepo.Get<List<T>>(key);

            // A missing or null entry yields a new empty list, so callers never receive null.
            return items ?? new List<T>();
        }
    }
}
