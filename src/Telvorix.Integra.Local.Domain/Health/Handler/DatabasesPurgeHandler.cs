/*
 * Purges in three steps. It deletes the oldest message databases beyond the count to keep, logs
 * which ones were removed, then asks the queue repository to recreate each listed queue if it is
 * empty, passing the minimal size. The names of deleted databases come from MessageDatabaseDeleted
 * domain events raised during the delete, not from a return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Health.Command;
using static Telvorix.Integra.Local.Domain.Contracts.Infra.DomainEvents;

namespace Telvorix.Integra.Local.Domain.Health.Handler
{
    /// <summary>
    /// Expurgo: apaga as bases de mensagens mais antigas além das que devem ser mantidas e recria as filas vazias.
    /// </summary>
    public class DatabasesPurgeHandler : CommandHandler<DatabasesPurgeCommand>
    {
        private readonly IMessageRepository _messageRepository;
        private readonly IIntegraQueueRepository _integraQueueRepository;
        private readonly IIntegraLogRepository _integraLogRepository;

        public DatabasesPurgeHandler(IBusHandler bus, IMessageRepository messageRepository, IIntegraQueueRepository integraQueueRepository, IIntegraLogRepository integraLogRepository)
            : base(bus)
        {
            _messageRepository = messageRepository ?? throw new ArgumentNullException(nameof(messageRepository));
            _integraQueueRepository = integraQueueRepository ?? throw new ArgumentNullException(nameof(integraQueueRepository));
            _integraLogRepository = integraLogRepository ?? throw new ArgumentNullException(nameof(integraLogRepository));
        }

        public override async Task Handle(DatabasesPurgeCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var deleted = new List<string>();
            // The subscription lasts only for the delete call; disposing it afterwards stops
            // events from other work from being added to this list.
            using (MessageDatabaseDeleted.Register(e => deleted.AddRange(e.Databases)))
            {
                await _messageRepository.DeleteOldestDatabasesAsync(message.Entity.PurgeMessageDataBasesToKeepCount).ConfigureAwait(false);
            }

            // No log entry is written when no database was deleted.
            if (deleted.Any())
            {
                await _integraLogRepository.AddAsync(new PurgeLogModel
                {
                    Databases = deleted,
                    Message = $"Bases de dados de mensagens expurgadas: {string.Join(", ", deleted)}."
                }).ConfigureAwait(false);
            }

            // A null Queues list leaves every queue untouched; queues are handled one at a time,
            // in list order.
            foreach (var queue in message.Entity.Queues ?? Enumerable.Empty<string>())
                await _integraQueueRepository.RecreateIfEmptyAsync(queue, message.Entity.PurgeQueuesMinimalMBSize).ConfigureAwait(false);
        }
    }
}
