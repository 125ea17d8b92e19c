/*
 * Sync contract for base entities, with auth token clearing and a permitted fiscal year.
 */
using Telvorix.AnalirLight.Contracts.Core;
using System.Threading.Tasks;

namespace Telvorix.AnalirLight.Contracts.Services
{
    public interface IDataSyncService<T>
        where T : BaseEntity
    {
        void SyncAsync(T entity) ;
        void ClearAuthToken();
        Task<int> GetPermittedAnoExercicio();
    }
}
