/*
 * Puts a stored message on the "send" queue together with its data size, then marks the message as
 * queued in storage and raises MessageToSendReceived. The size is taken from the loaded data or,
 * when no data is loaded, queried through the query bus. The queue write is awaited synchronously
 * before the message is updated. The event is raised after every enqueue.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Interfaces.Repositories;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using static Telvorix.Integra.Local.Domain.Contracts.Infra.DomainEvents;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessageSendEnqueueHandler : CommandHandler<MessageSendEnqueueCommand>
    {
        private readonly IIntegraLogger _logger;
        private readonly IMessageRepository _repository;
        private readonly IIntegraQueueRepository _integraQueueRepository;
        private readonly IBusQueryHandler _busQueryHandler;
        private readonly IDateTimeRepository _dateTimeRepository;

        public MessageSendEnqueueHandler(
            IBusHandler bus,
            IBusQueryHandler busQueryHandler,
            IIntegraLogger logger,
            IMessageRepository repository,
            IIntegraQueueRepository integraQueueRepository,
            IDateTimeRepository dateTimeRepository)
            : base(bus)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _integraQueueRepository = integraQueueRepository ?? throw new ArgumentNullException(nameof(integraQueueRepository));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
        }

        public override Task Handle(MessageSendEnqueueCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            MessageModel entity = message.Entity.Message;

            _logger.Debug(GetType().Name, $"Enviando mensagem {entity.Id} para fila de processamento (envio)...");

            int dataSize = default(int);
            // Empty data is treated like missing data, so the size is read from storage by
            // database and id. Otherwise the in-memory length is used; for example, a 2048-byte
            // array gives 2048.
            if (entity.Data == null || entity.Data.Length == 0)
            {
                // Busca tamanho dos dados.
                dataSize = _busQueryHandler.SendQuery<MessageQueryDataSizeModel, int>(new MessageQueryDataSizeModel { Database = message.Entity.Message.Database, Id = entity.Id });
            }
            else
                dataSize = entity.Data.Length;

            // Blocks until the queue write completes. If it throws, the message is not marked as
            // queued and the event is not raised.
            _integraQueueRepository.AddMessageAsync("send", JsonConvert.SerializeObject(new MessageSendQueueDataModel { Database = message.Entity.Message.Database, Id = message.Entity.Message.Id, DataSize = dataSize })).GetAwaiter().GetResult();

            // Only the first enqueue sets the flag and timestamp and clears Result. A message
            // already marked as queued is enqueued again without being updated.
            if (!entity.Queued)
            {
                entity.Queued = true;
                entity.QueuedDateTime = _dateTimeRepository.GetNow();
                entity.Result = null;

                _repository.Update(entity);
            }

            // Raised with null after every successful enqueue, whether or not the message was
            // updated.
            MessageToSendReceived.Raise(null);

            return Task.FromResult(0);
        }
    }
}
