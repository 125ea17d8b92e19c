/*
 * Bus command that carries only a cancellation token for its handler.
 */
using System.Threading;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageStuckRecoveryCommand : MessageCommand
    {
        public CancellationToken CancellationToken { get; set; }
    }
}
