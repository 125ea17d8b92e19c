/*
 * Sends a validated batch of messages to a remote server as one payload through the send
 * repository, then records each message's outcome by sending a MessageUpdateResultCommand over the
 * bus. Handle builds the payload and returns the repository's results unchanged. It matches each
 * returned result back to its message by protocol. If the send throws, every message in the batch
 * is marked failed and retryable with the same logged error text, and the exception is rethrown.
 * All outcomes recorded in one call share a single delivery time, read before the send starts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.ValueObjects;

using Telvorix.Integra.Local.Domain.Message.Command;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.API;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessageSendToWebHandler : CommandHandler<IEnumerable<MessageBatchItemResultModel>, MessageSendToWebCommand>
    {
        #region Private properties

        private readonly IBusHandler _busHandler;
        private readonly IIntegraLogger _logger;
        private readonly IMessageSendRepository _messageSendRepository;
        private readonly IDateTimeRepository _dateTimeRepository;

        #endregion

        #region Constructor

        public MessageSendToWebHandler(
			IBusHandler bus, 
            IIntegraLogger logger,
            IMessageSendRepository messageSendRepository,
            IDateTimeRepository dateTimeRepository)
            : base(bus)
        {
            _busHandler = bus ?? throw new ArgumentNullException("bus");
            _logger = logger ?? throw new ArgumentNullException("logger");
            _messageSendRepository = messageSendRepository ?? throw new ArgumentNullException("messageSendRepository");
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException("dateTimeRepository");
        }

        #endregion

        #region Implementation of CommandHandler

        public override Task<IEnumerable<MessageBatchItemResultModel>> Handle(MessageSendToWebCommand message)
        {
            // Valida mensagem
            if (message == null) throw new ArgumentNullException("message");

            if (!message.IsValid())
            {
                throw new IntegraException(String.Join<ErrorMessage>(",", message.Errors));
            }

            // Read once before sending, so every outcome recorded in this call carries the same
            // delivery time, success or failure, however long the send takes.
            DateTime deliveryDateTime = _dateTimeRepository.GetNow();
            _logger.Debug(GetType().Name, "Enviando mensagens ao servidor (ids: " + string.Join(",", message.Entity.Messages.Select(m => m.Id.ToString()).ToArray()) + ").");

            try
            {
                //  ENVIA MENSAGENS

                var payLoad = new MessageSendApiPayloadModel()
                {
                    Endpoint = message.Entity.Endpoint,
                    AdmEndpoint = message.Entity.AdmEndpoint,
                    JwtTokenOptions = message.Entity.JwtTokenOptions,
                    NumeroCol = message.Entity.NumeroCol,
                    Posts = message.Entity.Messages.Select(m => new MessageSendItemApiPayloadModel()
                    {
                        Compressao = m.Compression,
                        Protocolo = m.Protocol,
                        SistemaDestinoGuid = m.System,
                        OfertaGuid = m.Offer,
                        Data = m.Data,
                        Agrupador = m.Grouper,
                        Propriedades = m.Properties
                    }).ToArray()
                };

                // Each returned item is matched to a message through its Protocol, so protocols
                // should be unique within the batch. With duplicates, FirstOrDefault always picks
                // the first message carrying that protocol.
                var results = _messageSendRepository.Send(payLoad);

                foreach (var result in results)
                {
                    // If no message carries the returned protocol, messageToUpdate is null and is
                    // passed on as is. The log line in UpdateMessagesResult then shows "NULL".
                    var messageToUpdate = message.Entity.Messages.FirstOrDefault(p => p.Protocol == result.Protocol);

                    // Outcomes reported by the server are recorded as not retryable, whether they
                    // succeeded or failed; only a thrown send error leads to a retryable result.
                    // The ErrorMessage is wrapped in a one-item list even on success.
                    UpdateMessagesResult(messageToUpdate, deliveryDateTime, result.Success, resultCanRetry: false, resultMessages: new[] { result.ErrorMessage });
                }

                return Task.FromResult<IEnumerable<MessageBatchItemResultModel>>(results);
            }
            catch (Exception ex)
            {
                // Falha no envio
                string errorMessage = "Falha ao enviar mensagens ao servidor (ids: " + string.Join(",", message.Entity.Messages.Select(m => m.Id.ToString()).ToArray()) + ").";
                _logger.Error(GetType().Name, errorMessage, ex);

                // Every message gets the same failure, because a thrown exception gives no
                // per-message result.
                foreach (var MessageModel in message.Entity.Messages)
                {
                    UpdateMessagesResult(MessageModel, deliveryDateTime, resultSuccess: false, resultCanRetry: true, resultMessages: new[] { errorMessage });
                }

                // Rethrown only after the failures are recorded, so the caller still sees the
                // original exception.
                throw;
            }

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Wraps one outcome in a MessageUpdateResultModel and sends it as a command over the bus.
        /// Any exception is logged and swallowed, so failing to record one message does not stop
        /// the loops in Handle. It also does not replace the exception that Handle rethrows.
        /// </summary>
        private void UpdateMessagesResult(MessageModel messageToUpdate, DateTime deliveryDateTime, bool resultSuccess, bool resultCanRetry, IEnumerable<string> resultMessages)
        {
            try
            {
                // Atualiza resultado da mensagem
                MessageUpdateResultModel resultModel = new MessageUpdateResultModel()
                {
                    MessageToUpdate = messageToUpdate,
                    DeliveryDateTime = (DateTime?)deliveryDateTime,
                    Success = resultSuccess,
                    CanRetry = resultCanRetry,
                    Messages = resultMessages
                };

                _busHandler.SendCommand<MessageUpdateResultCommand>(new MessageUpdateResultCommand(resultModel));
            }
            catch (Exception ex)
            {
                _logger.Error(GetType().Name, "Falha ao salvar resultado de envio para a mensagem " + (messageToUpdate?.Id.ToString() ?? "NULL"), ex);
            }
        }

        #endregion

    }
}
