/*
 * Builds a new command of the type parameter on each run and sends it through the bus. It then
 * collects any domain notifications raised during the send into one warning log entry. Exceptions
 * are logged and not rethrown. Subclasses supply only Caller, the label attached to every log
 * entry.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Application.Contracts.AppServices
{
    public abstract class SenderAppService<TCommand> : ISenderAppService
        where TCommand : Command, new()
    {
        protected readonly IBusHandler _bus;
        protected readonly ILogging _logging;
        protected readonly INotificationHandler<DomainNotification> _notification;

        /// <summary>
        /// Label passed as the first argument to every Warning and TrackException call, so each
        /// subclass's log entries can be told apart.
        /// </summary>
        public abstract string Caller { get; }

        public SenderAppService(IBusHandler bus, ILogging logging, INotificationHandler<DomainNotification> notification)
        {
            _bus = bus;
            _logging = logging;
            _notification = notification;
        }

        public virtual async Task Execute(CancellationToken cancellationToken)
        {
            try
            {
                // The new() constraint allows this, so every run sends a command holding only its
                // default values.
                TCommand command = new TCommand();
                await _bus.SendCommand(command).ConfigureAwait(false);
                if (_notification.HasNotifications())
                {
                    var errors = _notification.GetErrors();
                    // Error messages are joined with a pipe, so errors "A" and "B" become the
                    // single warning "A|B".
                    var mensagens = string.Join("|", errors.Select(e => e.Message));
                    _logging.Warning(Caller, mensagens);
                }
            }
            catch (System.Exception ex)
            {
                _logging.TrackException(Caller, ex);
            }
        }
    }
}
