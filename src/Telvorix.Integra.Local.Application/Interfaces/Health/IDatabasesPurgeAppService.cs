/*
 * Declares an asynchronous purge that takes a PurgeVM and returns no value.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;

namespace Telvorix.Integra.Local.Application.Interfaces.Health
{
    public interface IDatabasesPurgeAppService
    {
        Task Purge(PurgeVM vm);
    }
}
