/*
 * Contract for asynchronously persisting one IntegraLogModel entry.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IIntegraLogRepository
    {
        Task AddAsync(IntegraLogModel entity);
    }
}
