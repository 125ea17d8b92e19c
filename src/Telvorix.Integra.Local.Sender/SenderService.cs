/*
 * Windows service host that wraps the base Guardian execution with two listeners. The database
 * listener and the message-send listener start with the host's token before base.Execute and stop
 * after it returns. IMessageSendEventListenerAppService is the same interface whose
 * MessageToSendReceived event SenderAgent subscribes to.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Belvevik.Guardian.Contracts.Roots;
using Telvorix.Integra.Local.Application.Interfaces.Infra;

namespace TelvoRix.Integra.Local.Sender
{
    public class SenderService : GuardianService
    {
        private readonly IDatabaseEventListernerAppService _dataBaseEventListernerAppService;
        private readonly IMessageSendEventListenerAppService _messageSendEventListenerAppService;
        private IContainer components;

        public SenderService(
            IGuardianLogging logging,
            IGuardianThreadBuilder guardianThreadBuilder,
            Func<string, string> config,
            IDatabaseEventListernerAppService dataBaseEventListernerAppService,
            IMessageSendEventListenerAppService messageSendEventListenerAppService) : base(logging, guardianThreadBuilder, config)
        {
            // InitializeComponent sets ServiceName to "Service1", so the real name must be
            // assigned after this call.
            InitializeComponent();
            ServiceName = "Belvevik Serviço de integração (Sender)";
            _dataBaseEventListernerAppService = dataBaseEventListernerAppService;
            _messageSendEventListenerAppService = messageSendEventListenerAppService;
        }

        public override void Execute(CancellationToken cancellationToken)
        {
            _dataBaseEventListernerAppService.StartListening(cancellationToken);
            _messageSendEventListenerAppService.StartListening(cancellationToken);
            base.Execute(cancellationToken);
            // The listeners are stopped only when base.Execute returns normally. They stop in the
            // same order they were started.
            _dataBaseEventListernerAppService.StopListening();
            _messageSendEventListenerAppService.StopListening();
        }

        protected override void Dispose(bool disposing)
        {
            // components exists only after InitializeComponent. It is disposed only on explicit
            // disposal, before the base class disposes itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }
    }
}
