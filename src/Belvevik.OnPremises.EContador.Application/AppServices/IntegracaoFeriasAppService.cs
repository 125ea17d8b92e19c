/*
 * Binds IntegracaoFeriasCommand to SenderAppService as its command type, handing the bus, logger
 * and notification handler through to the base constructor without change.
 */
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.AgendamentoFerias.Commands;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Application.AppServices
{
    public class IntegracaoFeriasAppService : SenderAppService<IntegracaoFeriasCommand>, IIntegracaoFeriasAppService
    {
        #region Constructor

        public IntegracaoFeriasAppService(
            IBusHandler bus, ILogging logging,
            INotificationHandler<DomainNotification> notification) :
            base(bus, logging, notification)
        {
        }
        /// <summary>
        /// nameof fixes the reported name to this class at compile time, whatever the runtime type.
        /// </summary>
        public override string Caller => nameof(IntegracaoFeriasAppService);

        #endregion
    }
}
