/*
 * Offers two entry points that each send one command over the bus: Execute sends
 * IntegracaoPrevisaoFeriasCommand and ExecuteAutomacao sends AutomacaoPrevisaoFeriasCommand. Both
 * follow the same steps. They await the send, then read the injected notification handler and log
 * its errors, joined by a pipe, as a single exception. Any exception is caught and logged, so
 * neither method faults its task.
 */
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Belvevik.OnPremises.EContador.Domain.IntegracaoPrevisoesFerias.Commands;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Application.AppServices
{
    public class IntegracaoPrevisaoFeriasAppService : IIntegracaoPrevisaoFeriasAppService
    {
        private readonly IBusHandler _busHandler;
        private readonly ILogging _logging;
        private readonly INotificationHandler<DomainNotification> _notification;

        public IntegracaoPrevisaoFeriasAppService(
            IBusHandler bus, ILogging logging,
            INotificationHandler<DomainNotification> notification)
        {
            _busHandler = bus;
            _logging = logging;
            _notification = notification;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            // Both methods log under GetType().Name, so entries from Execute and ExecuteAutomacao
            // carry the same caller and cannot be told apart by it.
            string caller = GetType().Name;
            try
            {
                var command = new IntegracaoPrevisaoFeriasCommand();
                await _busHandler.SendCommand(command).ConfigureAwait(false);

                if (_notification.HasNotifications())
                {
                    var erros = _notification.GetErrors();
                    var errorMessage = string.Join("|", erros);
                    _logging.TrackException(caller, new Exception(errorMessage));

                    return;
                }

            }
            catch (Exception e)
            {
                _logging.TrackException(caller, e);
                return;
            }
        }

        public async Task ExecuteAutomacao(CancellationToken cancellationToken)
        {
            string caller = GetType().Name;
            try
            {
                var command = new AutomacaoPrevisaoFeriasCommand();
                await _busHandler.SendCommand(command).ConfigureAwait(false);

                // Reads the same notification handler instance that Execute uses. With errors "X"
                // and "Y" the logged message is "X|Y".
                if (_notification.HasNotifications())
                {
                    var erros = _notification.GetErrors();
                    var errorMessage = string.Join("|", erros);
                    _logging.TrackException(caller, new Exception(errorMessage));

                    return;
                }

            }
            catch (Exception e)
            {
                _logging.TrackException(caller, e);
                return;
            }
        }
    }
}
