/*
 * Sends events and commands to handlers that it resolves from an IContainer. An event goes to an
 * IHandler when one is registered and otherwise to an INotificationHandler. A command must have an
 * IHandler. When no handler resolves, the method throws an ArgumentNullException named after the
 * message's MessageType, and it does so before any Task is returned.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Config;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;

namespace Telvorix.Core.Infra.CrossCutting.Bus
{
    public sealed class BusHandler : IBusHandler
    {
        private readonly IContainer _serviceProvider;

        public BusHandler(IContainer serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public Task RaiseEvent<TEvent>(TEvent @event)
            where TEvent : Event
        {
            // When an IHandler<TEvent> is registered, only that handler is called. The
            // notification handler is used only when none is registered.
            return Any<IHandler<TEvent>>()
                ? GetService<IHandler<TEvent>, TEvent>(@event, (service, e) => service.Handle(e))
                : GetService<INotificationHandler<TEvent>, TEvent>(@event, (service, e) => service.Handle(e));
        }

        public Task<TResult> RaiseEvent<TResult, TEvent>(TEvent @event)
            where TEvent : Event
        {
            if (Any<IHandler<TResult, TEvent>>())
                return GetService<TResult, IHandler<TResult, TEvent>, TEvent>(@event, (service, e) => service.Handle(e));

            // Fallback when no result-returning handler is registered: the notification handler
            // runs and the caller gets default(TResult), e.g. null for a string or 0 for an int.
            var commandService = _serviceProvider.GetService<INotificationHandler<TEvent>>() ??
                                 throw new ArgumentNullException(@event?.MessageType);
            return AwaitDefault<TResult>(commandService.Handle(@event));
        }

        /// <summary>
        /// Awaits the handler first, so its exceptions still reach the caller before the default
        /// value is returned.
        /// </summary>
        private static async Task<TResult> AwaitDefault<TResult>(Task task)
        {
            await task.ConfigureAwait(false);
            return default(TResult);
        }

        public Task SendCommand<TCommand>(TCommand command)
            where TCommand : Command
        {
            // Commands have no fallback: a missing handler always throws here.
            var commandService = _serviceProvider.GetService<IHandler<TCommand>>() ??
                                 throw new ArgumentNullException(command?.MessageType);
            return commandService.Handle(command);
        }

        public Task<TResult> SendCommand<TResult, TCommand>(TCommand command)
            where TCommand : Command
        {
            var commandService = _serviceProvider.GetService<IHandler<TResult, TCommand>>() ??
                                 throw new ArgumentNullException(command?.MessageType);
            return commandService.Handle(command);
        }

        private bool Any<TService>()
            where TService : class
        {
            return _serviceProvider.Any<TService>();
        }

        private Task GetService<TService, TEvent>(TEvent @event, Func<TService, TEvent, Task> handle)
            where TService : class
            where TEvent : Event
        {
            // The throw reads @event.MessageType without a null check, so a null event with no
            // handler raises NullReferenceException rather than ArgumentNullException.
            var service = _serviceProvider.GetService<TService>() ?? throw new ArgumentNullException(@event.MessageType);

            return handle(service, @event);
        }

        private Task<TResult> GetService<TResult, TService, TEvent>(TEvent @event,
            Func<TService, TEvent, Task<TResult>> handle)
            where TService : class
            where TEvent : Event
        {
            var service = _serviceProvider.GetService<TService>() ?? throw new ArgumentNullException(@event.MessageType);

            return handle(service, @event);
        }
    }
}
