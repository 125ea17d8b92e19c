/*
 * Hands a stuck-message recovery command to the bus. The command carries only the caller's
 * cancellation token.
 */
using System;
using System.Threading;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessageStuckRecoveryAppService : IMessageStuckRecoveryAppService
    {
        private readonly IBusHandler _busHandler;

        public MessageStuckRecoveryAppService(IBusHandler busHandler)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
        }

        /// <summary>
        /// The token travels inside the command, so whatever handles it can watch for cancellation.
        /// No other field of the command is set here.
        /// </summary>
        public void Execute(CancellationToken cancellationToken)
        {
            _busHandler.SendCommand(
                new MessageStuckRecoveryCommand
                {
                    CancellationToken = cancellationToken
                });
        }
    }
}
