/*
 * Stores messages pulled from the web, then queues only the newly stored ones for the plugins. The
 * static AddReceivedAsync does the storing for a batch. It marks each message as incoming and
 * stamps one receive time and database on all of them. It adds each through MessageAddCommand and
 * skips duplicates reported as a 409 error. MessageInternalHandler reuses AddReceivedAsync with
 * its own filtered list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    /// <summary>
    /// Grava as mensagens obtidas da web (entrada) e as coloca nas filas dos plugins.
    /// </summary>
    public class MessageAddPullingHandler : CommandHandler<MessageAddPullingCommand>
    {
        private readonly IMessageRepository _repository;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly IIntegraLogger _logger;

        public MessageAddPullingHandler(IBusHandler bus, IMessageRepository repository, IDateTimeRepository dateTimeRepository, IIntegraLogger logger)
            : base(bus)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public override async Task Handle(MessageAddPullingCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            // GetType().Name is passed as the caller, so duplicate warnings name the handler that
            // met them.
            var added = await AddReceivedAsync(bus, _repository, _dateTimeRepository, _logger, message.Entity.PulledMessages, GetType().Name).ConfigureAwait(false);

            // The plugin enqueue is skipped when nothing new was stored; for example, a batch of 3
            // that were all received before sends no command.
            if (added.Count > 0)
                await bus.SendCommand(new MessagePluginEnqueueCommand(new MessagePluginEnqueueModel { Messages = added })).ConfigureAwait(false);
        }

        /// <summary>
        /// Grava mensagens recebidas na base de dados atual; uma mensagem já gravada (obtida de novo) é ignorada.
        /// </summary>
        internal static async Task<List<MessageModel>> AddReceivedAsync(IBusHandler bus, IMessageRepository repository, IDateTimeRepository dateTimeRepository, IIntegraLogger logger, IEnumerable<MessageModel> messages, string caller)
        {
            // Database and time are read once, so every message in a batch gets the same values
            // even if the month turns during the loop.
            var database = repository.CreateCurrentDatabaseIfNotExists();
            var now = dateTimeRepository.GetNow();
            var added = new List<MessageModel>();

            foreach (var received in messages)
            {
                // These fields are set on the caller's own objects, so skipped duplicates keep the
                // new values too.
                received.Direction = MessageDirection.IN;
                received.ReceivingDateTime = now;
                received.Database = database;

                try
                {
                    await bus.SendCommand(new MessageAddCommand(received)).ConfigureAwait(false);
                    added.Add(received);
                }
                catch (HttpRequestException ex) when (ex.Message.Contains("409"))
                {
                    // A conflict is recognized only by "409" in the exception text. Any other
                    // failure propagates and ends the loop, and the messages added before it stay
                    // stored.
                    logger.Warning(caller, $"A mensagem {received.Id} já havia sido recebida.");
                }
            }

            return added;
        }
    }
}
