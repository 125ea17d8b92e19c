/*
 * Loads UserContext records and then VersaoInstalada records from the database into the
 * repository's in-memory store, using the IRepository resolved from the dependency container.
 */
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;

namespace Telvorix.AnalirLight.ViewModel
{
    public static class CacheInitializer
    {
        public static void InitializeRepoFromCacheDb()
        {
            var repository = TelvorixDepedencyContainer.Get<IRepository>();
            repository.SyncChangesFromDbToMem<UserContext>();
            repository.SyncChangesFromDbToMem<VersaoInstalada>();

        }
    }
}
