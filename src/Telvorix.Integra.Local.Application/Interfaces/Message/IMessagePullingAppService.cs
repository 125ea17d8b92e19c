/*
 * Pulls asynchronously from a query view model and its configuration view model, and reports the
 * outcome as a bool.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessagePullingAppService
    {
        Task<bool> Pull(
            MessagePullingQueryVM vm,
            MessagePullingQueryConfigVM config);
    }
}
