using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.IntegracaoNotificacaoDeRescisao.Commands;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Application.AppServices
{
    /// <summary>
    /// The command type is spelled IntegracaoNotificacaoDeRecisaoCommand, unlike this class. Use
    /// that spelling when looking for its handler.
    /// </summary>
    public class IntegracaoNotificacaoDeRescisaoAppService : SenderAppService<IntegracaoNotificacaoDeRecisaoCommand>, IIntegracaoNotificacaoDeRescisaoAppService
    {
        #region Constructor

        public IntegracaoNotificacaoDeRescisaoAppService(
            IBusHandler bus, ILogging logging,
            INotificationHandler<DomainNotification> notification) :
            base(bus, logging, notification)
        {
        }
        /// <summary>
        /// nameof fixes the logged caller to this class name at compile time.
        /// </summary>
        public override string Caller => nameof(IntegracaoNotificacaoDeRescisaoAppService);

        #endregion
    }
}
