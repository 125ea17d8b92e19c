/*
 * Windows service that runs no service agents of its own; instead it starts two event listeners
 * when the service starts and stops them when it stops. Both listeners are resolved from
 * AppConfig.Instance.CoreInjector in the constructor, so that injector must already be set.
 * Program ensures this by starting the web host before it creates the service.
 */
using System.Collections.Generic;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.API
{
    public partial class ApiService : IntegraService
    {
        /// <summary>
        /// An empty array, so the base service gets no agents to run.
        /// </summary>
        protected override IEnumerable<IntegraServiceAgent> CreateServiceAgents() => new IntegraServiceAgent[] { };

        private readonly IDatabaseEventListernerAppService _dataBaseEventListernerAppService;
        private readonly IMessageSendEventListenerAppService _messageSendEventListenerAppService;

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
            // Both listeners are given the base class's cancellation token.
            _dataBaseEventListernerAppService.StartListening(EventListenersCancellationToken);
            _messageSendEventListenerAppService.StartListening(EventListenersCancellationToken);
        }

        protected override void OnStop()
        {
            base.OnStop();
            _dataBaseEventListernerAppService.StopListening();
            _messageSendEventListenerAppService.StopListening();
        }

        public ApiService()
        {
            InitializeComponent();
            ServiceName = "Belvevik Serviço de integração (API)";
            _dataBaseEventListernerAppService =
                AppConfig.Instance.CoreInjector
                    .GetService<IDatabaseEventListernerAppService>();
            _messageSendEventListenerAppService =
                AppConfig.Instance.CoreInjector
                    .GetService<IMessageSendEventListenerAppService>();
        }
    }
}
