/*
 * Base listener contract: listening starts with a cancellation token and stops through a separate
 * call.
 */
using System.Threading;

namespace Telvorix.Integra.Local.Application.Interfaces.Infra
{
    public interface IEventListenerAppService
    {
        void StartListening(CancellationToken cancellationToken);
        void StopListening();
    }
}
