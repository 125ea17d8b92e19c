/*
 * Declares a synchronous Execute that takes a cancellation token.
 */
using System.Threading;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessageStuckRecoveryAppService
    {
        void Execute(CancellationToken cancellationToken);
    }
}
