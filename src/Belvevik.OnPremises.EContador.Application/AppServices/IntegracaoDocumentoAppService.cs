/*
 * Binds IntegracaoDocumentoCommand to SenderAppService as its command type, with a constructor
 * that passes the bus, logger and notification handler straight to the base.
 */
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.IntegracaoDocumento.Commands;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Application.AppServices
{
    public class IntegracaoDocumentoAppService : SenderAppService<IntegracaoDocumentoCommand>, IIntegracaoDocumentoAppService
    {
        /// <summary>
        /// Uses nameof, so the name stays fixed to this class even if it is subclassed.
        /// </summary>
        public override string Caller => nameof(IntegracaoDocumentoAppService);

        public IntegracaoDocumentoAppService(
            IBusHandler bus, ILogging logging,
            INotificationHandler<DomainNotification> notification) : 
            base(bus, logging, notification)
        {
        }
    }
}
