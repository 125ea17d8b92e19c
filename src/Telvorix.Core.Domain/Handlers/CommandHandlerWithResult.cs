/*
 * Handler base whose Handle returns a result. Its LogError overloads report through the shared
 * bus, either all of a command's errors in one DomainNotification or a single keyed message.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Telvorix.Core.Domain.Handlers
{
    public abstract class CommandHandler<TResult, TEntity> : IHandler<TResult, TEntity> 
        where TEntity : Command
    {
        protected readonly IBusHandler bus;

        public abstract Task<TResult> Handle(TEntity message);

        protected CommandHandler(IBusHandler bus)
        {
            this.bus = bus;
        }

        protected void LogError(Command command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            // Raises one notification whose Value is empty and whose ErrorMessages is the
            // command's lazy Errors sequence, which is read only when a handler enumerates it.
            bus.RaiseEvent(new DomainNotification(command.MessageType, string.Empty, command.Errors));
        }

        protected void LogError(string comando, string mensagemErro)
        {
            bus.RaiseEvent(new DomainNotification(comando, mensagemErro));
        }

    }
}
