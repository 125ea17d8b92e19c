/*
 * Cache contract keyed by string id: GetAsync returns the content as a string, while writes take
 * an IntegraCacheModel.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IIntegraCacheRepository
    {
        Task<string> GetAsync(string id);
        Task AddAsync(IntegraCacheModel entity);
        Task AddOrUpdateAsync(IntegraCacheModel entity);
        Task DeleteAsync(string id);
    }
}
