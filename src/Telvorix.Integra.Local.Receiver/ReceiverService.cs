/*
 * Hosts the receiver as a Guardian service. On Execute it records a running status, starts four
 * event listeners with the host token, runs the base service, then records a stopping status and
 * stops the same listeners. Everything after base.Execute runs only once that call returns. The
 * message-received listener interface taken here is also injected into the plugin agent, which
 * subscribes to its MessageToPluginReceived event.
 */
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Belvevik.Guardian.Contracts.Roots;
using System;
using System.Threading;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Receiver
{
    /// <summary>
    /// Rotina que lê as informações de Couchdb, recebidas.
    /// </summary>
    public class ReceiverService : GuardianService
    {
        private readonly IDatabaseEventListernerAppService _dataBaseEventListernerAppService;
        private readonly IMessageProcessingEventListenerAppService _messageProcessingEventListenerAppService;
        private readonly IMessageSendEventListenerAppService _messageSendEventListenerAppService;
        private readonly IMessageReceivedEventListenerAppService _messageReceivedEventListenerAppService;
        private readonly IResourceMonitoringRepository _resourceMonitoringRepository;

        public ReceiverService(
            IGuardianLogging logging,
            IGuardianThreadBuilder guardianThreadBuilder,
            Func<string, string> config,
            IDatabaseEventListernerAppService dataBaseEventListernerAppService,
            IMessageProcessingEventListenerAppService messageProcessingEventListenerAppService,
            IMessageSendEventListenerAppService messageSendEventListenerAppService,
            IMessageReceivedEventListenerAppService messageReceivedEventListenerAppService,
            IResourceMonitoringRepository resourceMonitoringRepository)
            : base(logging, guardianThreadBuilder, config)
        {
            ServiceName = "Contoso Serviço de integração (Receiver)";

            _dataBaseEventListernerAppService = dataBaseEventListernerAppService;
            _messageProcessingEventListenerAppService = messageProcessingEventListenerAppService;
            _messageSendEventListenerAppService = messageSendEventListenerAppService;
            _messageReceivedEventListenerAppService = messageReceivedEventListenerAppService;
            _resourceMonitoringRepository = resourceMonitoringRepository;
        }

        public override void Execute(CancellationToken cancellationToken)
        {
            // The status strings are written to the resource monitoring repository under the
            // Service/Status key pair.
            _resourceMonitoringRepository.SetValue("Service", "Status", "Executando");

            _dataBaseEventListernerAppService.StartListening(cancellationToken);
            _messageProcessingEventListenerAppService.StartListening(cancellationToken);
            _messageSendEventListenerAppService.StartListening(cancellationToken);
            _messageReceivedEventListenerAppService.StartListening(cancellationToken);
            // The listeners are started before the base run, so their events are available while
            // the agents run. If base.Execute throws, the stopping status and the StopListening
            // calls below are skipped.
            base.Execute(cancellationToken);

            _resourceMonitoringRepository.SetValue("Service", "Status", "Parando ou reiniciando");

            // The listeners are stopped in the same order they were started.
            _dataBaseEventListernerAppService.StopListening();
            _messageProcessingEventListenerAppService.StopListening();
            _messageSendEventListenerAppService.StopListening();
            _messageReceivedEventListenerAppService.StopListening();
        }
    }
}
