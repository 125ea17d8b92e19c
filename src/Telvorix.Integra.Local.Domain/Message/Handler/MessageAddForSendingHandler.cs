/*
 * Turns a send request into an outgoing message. Invalid commands are rejected first. The offer is
 * looked up through the query bus to fill the source system and message type. The model is stamped
 * with the current database, a protocol and the current time. MessageAddCommand and then
 * MessageSendEnqueueCommand are sent, and the built model is returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    /// <summary>
    /// Grava uma mensagem de saída (sistema local → web) e a coloca na fila de envio.
    /// </summary>
    public class MessageAddForSendingHandler : CommandHandler<MessageModel, MessageAddForSendingCommand>
    {
        private readonly IBusQueryHandler _busQueryHandler;
        private readonly IMessageRepository _repository;
        private readonly IDateTimeRepository _dateTimeRepository;

        public MessageAddForSendingHandler(IBusHandler bus, IBusQueryHandler busQueryHandler, IMessageRepository repository, IDateTimeRepository dateTimeRepository)
            : base(bus)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
        }

        public override async Task<MessageModel> Handle(MessageAddForSendingCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            // Validation errors are joined with commas into one IntegraException; for example,
            // errors "A" and "B" give the message "A,B".
            if (!message.IsValid())
                throw new IntegraException(string.Join(",", message.Errors.Select(e => e.Message)), false);

            var entity = message.Entity;
            // A null offer throws before anything is stored, so no message is ever created for an
            // unknown offer.
            var offer = _busQueryHandler.SendQuery<MessageOfferQueryModel, MessageOfferModel>(new MessageOfferQueryModel
            {
                JwtTokenOptions = entity.JwtTokenOptions,
                AdmEndpoint = entity.AdmEndpoint,
                OfferGuid = entity.Offer
            }) ?? throw new IntegraException($"Oferta {entity.Offer} não encontrada.", false);

            // Calling CreateCurrentDatabaseIfNotExists while building the model makes sure the
            // target database exists before the add command runs.
            var model = new MessageModel
            {
                Database = _repository.CreateCurrentDatabaseIfNotExists(),
                Direction = MessageDirection.OUT,
                Protocol = entity.Protocol ?? Guid.NewGuid(),
                Offer = entity.Offer,
                System = entity.System,
                SourceSystem = offer.SourceSystem,
                SourceSystemName = offer.SourceSystemName,
                Type = offer.MessageType,
                Grouper = entity.Grouper,
                Properties = entity.Properties,
                Data = entity.Data,
                CreationDateTime = _dateTimeRepository.GetNow()
            };

            // Adding comes before enqueuing, so a queued message is already stored; if the add
            // throws, nothing is enqueued.
            await bus.SendCommand(new MessageAddCommand(model)).ConfigureAwait(false);
            await bus.SendCommand(new MessageSendEnqueueCommand(new MessageSendEnqueueModel { Message = model })).ConfigureAwait(false);

            return model;
        }
    }
}
