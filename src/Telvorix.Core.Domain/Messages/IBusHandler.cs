using System.Threading.Tasks;

namespace Telvorix.Core.Domain.Messages
{
    /// <summary>
    /// Simple façade qui permet d'accèder aux messages dans le Bus
    /// </summary>
    public interface IBusHandler
    {
        Task SendCommand<T>(T command) where T : Command;
        Task RaiseEvent<T>(T @event) where T : Event;

        /// <summary>
        /// C# cannot infer TResult from the argument, so callers must give both type arguments,
        /// with the result type first.
        /// </summary>
        Task<TResult> SendCommand<TResult, TCommand>(TCommand command) where TCommand : Command;
        Task<TResult> RaiseEvent<TResult, TEvent>(TEvent @event) where TEvent : Event;
    }
}
