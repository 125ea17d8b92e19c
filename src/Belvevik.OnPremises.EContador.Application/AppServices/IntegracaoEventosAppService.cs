/*
 * Binds IntegracaoEventosCommand to SenderAppService as its command type, passing the bus, logger
 * and notification handler unchanged to the base constructor.
 */
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.EventosFolhaNet.Commands;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Application.AppServices
{
    public class IntegracaoEventosAppService : SenderAppService<IntegracaoEventosCommand>, IIntegracaoEventosAppService
    {
        #region Constructor

        public IntegracaoEventosAppService(
            IBusHandler bus, ILogging logging,
            INotificationHandler<DomainNotification> notification) :
            base(bus, logging, notification)
        {
        }
        /// <summary>
        /// Unlike the nameof form, GetType().Name is read at run time, so a derived class would
        /// report its own name.
        /// </summary>
        public override string Caller => GetType().Name;
        #endregion
    }
}
