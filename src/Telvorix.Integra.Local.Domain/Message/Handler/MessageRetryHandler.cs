/*
 * Retries stored messages by id. After validation it loads them from whichever message databases
 * hold them. It bumps each try count and clears the result and queued flag. It then sends each
 * outgoing message to the send queue one command at a time, and all the others to the plugin queue
 * in one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    /// <summary>
    /// Reprocessa mensagens: limpa o resultado e as devolve à fila de envio (saída) ou à fila do plugin (entrada).
    /// </summary>
    public class MessageRetryHandler : CommandHandler<MessageRetryCommand>
    {
        private readonly IBusQueryHandler _busQueryHandler;

        public MessageRetryHandler(IBusHandler bus, IBusQueryHandler busQueryHandler)
            : base(bus)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
        }

        public override async Task Handle(MessageRetryCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            if (!message.IsValid())
                throw new IntegraException(string.Join(",", message.Errors.Select(e => e.Message)), false);

            // IsUnknownDatabase makes the repository look up each id across all matching
            // databases. Ids that are not found drop out, so fewer messages than ids can come
            // back.
            var messages = _busQueryHandler.SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel
            {
                Ids = message.Entity.Ids,
                IsUnknownDatabase = true
            }).ToList();

            foreach (var retry in messages)
            {
                // These changes are made in memory on the loaded models just before they are
                // handed to the enqueue commands; nothing here writes them back.
                retry.TryNumber++;
                retry.Result = null;
                retry.Queued = false;
            }

            foreach (var outgoing in messages.Where(m => m.Direction == MessageDirection.OUT))
                await bus.SendCommand(new MessageSendEnqueueCommand(new MessageSendEnqueueModel { Message = outgoing })).ConfigureAwait(false);

            // Every message whose direction is not OUT counts as incoming. The plugin command is
            // skipped when there are none.
            var incoming = messages.Where(m => m.Direction != MessageDirection.OUT).ToList();
            if (incoming.Count > 0)
                await bus.SendCommand(new MessagePluginEnqueueCommand(new MessagePluginEnqueueModel { Messages = incoming })).ConfigureAwait(false);
        }
    }
}
