/*
 * Declares message handlers: one form only completes a task, the other also returns a typed
 * result.
 */
using System.Threading.Tasks;

namespace Telvorix.Core.Domain.Messages
{
    public interface IHandler<in TMessage> where TMessage : Message
    {
        Task Handle(TMessage message);
    }

    public interface IHandler<TResult, in TMessage> where TMessage : Message
    {
        Task<TResult> Handle(TMessage message);
    }
}
