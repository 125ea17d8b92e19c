/*
 * Triggers the funcionarios integration by sending a new IntegracaoFuncionariosCommand over the
 * bus on each Execute. After the awaited send, errors held by the injected notification handler
 * are folded into one logged exception. Exceptions are caught and logged too, so Execute never
 * faults.
 */
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.IntegracaoFuncionarios.Commands;
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Application.AppServices
{
    public class IntegracaoFuncionariosAppService : IIntegracaoFuncionariosAppService
    {
        private readonly IBusHandler _bus;
        private readonly ILogging _logging;
        private readonly INotificationHandler<DomainNotification> _notification;

        public IntegracaoFuncionariosAppService(
            IBusHandler bus, ILogging logging,
            INotificationHandler<DomainNotification> notification)
        {
            _bus = bus;
            _logging = logging;
            _notification = notification;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            string caller = GetType().Name;
            try
            {
                var command = new IntegracaoFuncionariosCommand();
                await _bus.SendCommand(command).ConfigureAwait(false);

                // Only what the handler holds once the send has completed is reported, and the
                // pipe-joined text becomes the message of a new Exception.
                if (_notification.HasNotifications())
                {
                    var erros = _notification.GetErrors();
                    var errorMessage = string.Join("|", erros);
                    _logging.TrackException(caller, new Exception(errorMessage));
                }
            }
            catch (Exception e)
            {
                // Also reached if TrackException in the branch above throws, in which case that
                // exception is logged here.
                _logging.TrackException(caller, e);
            }
        }
    }
}
