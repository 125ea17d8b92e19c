/*
 * Declares a parameterless asynchronous check that returns a WindowsServiceStartResultVM.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;

namespace Telvorix.Integra.Local.Application.Interfaces.Health
{
    public interface ICouchdbServiceCheckAppService
    {
        Task<WindowsServiceStartResultVM> Check();
    }
}
