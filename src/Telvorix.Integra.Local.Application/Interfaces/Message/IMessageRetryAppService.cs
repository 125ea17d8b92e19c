/*
 * Declares a synchronous retry that takes a MessageRetryVM and returns nothing.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessageRetryAppService
    {
        void Retry(MessageRetryVM vm);
    }
}
