/*
 * Base class for handlers of one command type with no return value. A subclass implements Handle,
 * and when validation fails it calls LogError, which raises one DomainNotification for each
 * validation error through the bus given to the constructor.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Telvorix.Core.Domain.Handlers
{
    public abstract class CommandHandler<TEntity> : IHandler<TEntity> 
        where TEntity : Command
    {
        protected readonly IBusHandler bus;

        public abstract Task Handle(TEntity message);

        protected CommandHandler(IBusHandler bus)
        {
            this.bus = bus;
        }

        protected void LogError(Command command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            // Enumerating ValidationResult needs it to be set already. Each error becomes its own
            // notification, keyed by the command's MessageType.
            foreach (var erro in command.ValidationResult.Errors)
                bus.RaiseEvent(new DomainNotification(command.MessageType, erro.ErrorMessage));
        }
    }
}
