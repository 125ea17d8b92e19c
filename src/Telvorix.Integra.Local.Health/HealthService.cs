/*
 * Hosts the Guardian service for the health process. Before handing control to the base
 * GuardianService it starts a database event listener and a memory consumption listener, and after
 * the base Execute returns it stops both. The memory listener gets
 * ReceiverServiceMemoryGuardMegaBytes as its limit.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Belvevik.Guardian.Contracts.Roots;
using Telvorix.Integra.Local.Application.Interfaces.Infra;

namespace Telvorix.Integra.Local.Health
{
    public class HealthService : GuardianService
    {
        private readonly IDatabaseEventListernerAppService _dataBaseEventListernerAppService;
        private readonly IMemoryConsumptionEventListenerAppService _memoryComsuptionEventListenerAppService;
        
        public HealthService(IGuardianLogging logging, IGuardianThreadBuilder guardianThreadBuilder, Func<string, string> config, 
            IDatabaseEventListernerAppService databaseEventListernerAppService, IMemoryConsumptionEventListenerAppService memoryConsumptionEventListener)
            : base(logging, guardianThreadBuilder, config)
        {
            ServiceName = "Belvevik Serviço de integração (Health)";

            _dataBaseEventListernerAppService = databaseEventListernerAppService;
            _memoryComsuptionEventListenerAppService = memoryConsumptionEventListener;
        }

        public override void Execute(CancellationToken cancellationToken)
        {
            // Inicia o evento listener
            _dataBaseEventListernerAppService.StartListening(cancellationToken);
            // Uses the configured threshold, 1000 MB by default, and the same token as the
            // database listener.
            _memoryComsuptionEventListenerAppService.StartListening(AppConfig.Instance.ReceiverServiceMemoryGuardMegaBytes, cancellationToken);

            // Aguarda o cancellation token
            base.Execute(cancellationToken);

            // Finaliza o listener
            _dataBaseEventListernerAppService.StopListening();
            // The listeners stop in the same order they started, after base.Execute has returned.
            _memoryComsuptionEventListenerAppService.StopListening();
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only when called from Dispose() and only if the container has
            // been created; the base class always receives the call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.ServiceName = "Service1";
        }
    }
}
