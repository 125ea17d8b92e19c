/*
 * Pipe listener that both signals and receives message-to-send activity. Domain
 * MessageToSendReceived events are sampled to at most one per second, and each sample sends a
 * message_received event to the sender service. Any event arriving on this listener's pipe raises
 * MessageToSendReceived without reading its data.
 */
using System;
using System.Threading;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;

namespace Telvorix.Integra.Local.Application.AppServices.Infra
{
    public class MessageSendEventListenerAppService : NamedPipeEventListenerAppService, IMessageSendEventListenerAppService
    {
        private const string _pipeNameSufix = ".Send";
        private IDisposable _messageToSendReceivedRemover;

        private bool _disposedValue;

        public event EventHandler MessageToSendReceived;

        public MessageSendEventListenerAppService(IIntegraLogger logger)
            : base(_pipeNameSufix, logger)
        {
        }

        public override void StartListening(CancellationToken cancellationToken)
        {
            var interval = TimeSpan.FromMilliseconds(1000);
            // The sampling subscription is set up before the base listener starts, and
            // StopListening releases it after the base stops.
            _messageToSendReceivedRemover = AddSampleToEvent<MessageToSendReceivedEventModel>(
                sub => DomainEvents.MessageToSendReceived.Register(args => sub.OnNext(args)),
                args => SendEvent("message_received", "TELVORIX.INTEGRA.LOCAL.SENDER"),
                interval
            );

            base.StartListening(cancellationToken);
        }

        public override void StopListening()
        {
            base.StopListening();
            _messageToSendReceivedRemover?.Dispose();
            _messageToSendReceivedRemover = null;
        }

        protected override void OnEvent(string data, Action<string> callback)
        {
            // The payload and callback are ignored; every pipe event only raises the local event.
            MessageToSendReceived?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!_disposedValue)
            {
                if (disposing)
                {
                    _messageToSendReceivedRemover?.Dispose();
                }

                _disposedValue = true;
            }
        }
    }
}
