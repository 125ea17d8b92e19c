/*
 * Writes a delivery outcome onto a message and saves it through the message repository. It handles
 * MessageUpdateResultCommand, the command built by the send and stuck-recovery handlers. Before
 * the save, the message is marked as no longer queued and given a new result. If the save fails
 * for any reason other than a 404, the outcome is stored in a temporary result record tagged with
 * the current session, where the recovery handler's result pass can pick it up. The failure is
 * rethrown in either case.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.ValueObjects;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;
using Telvorix.Integra.Local.Infra;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
    public class MessageUpdateResultHandler : CommandHandler<MessageUpdateResultCommand>
    {
		#region Private properties

        private readonly IIntegraLogger _logger;
        private readonly IMessageRepository _repository;
        private readonly IDateTimeRepository _dateTimeRepository;
        private readonly IMessageTempRepository _messageTempRepository;

        #endregion
		
        #region Constructor

		public MessageUpdateResultHandler(
			IBusHandler bus,
            IMessageRepository repository,
			IIntegraLogger logger,
            IDateTimeRepository dateTimeRepository,
            IMessageTempRepository messageTempRepository) : base(bus)
        {
            _repository = repository ?? throw new ArgumentNullException("repository");
            _logger = logger ?? throw new ArgumentNullException("logger");
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException("dateTimeRepository");
            _messageTempRepository = messageTempRepository ?? throw new ArgumentNullException("messageTempRepository");
        }

        #endregion

        #region Implementation of CommandHandler

        public override Task Handle(MessageUpdateResultCommand message)
        {
            #region Validations

            if (message == null) throw new ArgumentNullException("message");

            // Validate message
            if (!message.IsValid())
            {
                throw new Contracts.CrossCutting.IntegraError.IntegraException(String.Join<ErrorMessage>(",", message.Errors));
            }

            #endregion

            // These changes are made on the passed-in message object before the save, so they
            // remain on it even if the save fails.
            message.Entity.MessageToUpdate.DeliveryDateTime = message.Entity.DeliveryDateTime;
            message.Entity.MessageToUpdate.Queued = false;

            // CanRetry is kept only for failures: Success true with CanRetry true stores CanRetry
            // false. Without a ResultDateTime the current time is used, as happens for commands
            // from the send handler.
            message.Entity.MessageToUpdate.Result = new MessageResultModel()
            {
                DateTime = (message.Entity.ResultDateTime ?? _dateTimeRepository.GetNow()),
                Success = message.Entity.Success,
                CanRetry = !message.Entity.Success && message.Entity.CanRetry,
                Messages = message.Entity.Messages
            };

            // Atualiza resultado da mensagem
            try
            {
                _repository.Update(message.Entity.MessageToUpdate);
            }
            catch (Exception ex)
            {
                // Falha ao gravar na base de dados
                _logger.Error(GetType().Name, $"Falha ao salvar resultado para a mensagem {message.Entity.MessageToUpdate.Id}.", ex);

                // A save failing with "404" in its exception message gets no temporary record;
                // every other failure does.
                if (!ex.Message.Contains("404"))
                {
                    //  Salva o resultado em arquivo temporário para não perde-lo.
                    CreateResultTempFile(message);
                }

                // Reached only when the temporary record was written or skipped. If writing it
                // throws, that exception propagates instead of the original one.
                throw;
            }

            return Task.FromResult(0);
        }

        #endregion

        /// <summary>
        /// Must run after Handle has set MessageToUpdate.Result, because ResultDateTime is read
        /// from it. RetryCount starts at 0, and the recovery handler raises it each time the record
        /// is kept.
        /// </summary>
        private void CreateResultTempFile(MessageUpdateResultCommand message)
        {
            try 
            {
                _messageTempRepository.CreateForResult(new MessageTempResultModel()
                {
                    DateTime = _dateTimeRepository.GetNow(),
                    Database = message.Entity.MessageToUpdate.Database,
                    MessageId = message.Entity.MessageToUpdate.Id,
                    DeliveryDateTime = message.Entity.DeliveryDateTime,
                    ResultDateTime = message.Entity.MessageToUpdate.Result.DateTime,
                    Success = message.Entity.Success,
                    CanRetry = message.Entity.CanRetry,
                    Messages = message.Entity.Messages,
                    GuidCurrentSession = GuidInitializationGenerator.SessionGuid,
                    RetryCount = 0
                });
            }
            catch (Exception ex)
            {
                _logger.Error(GetType().Name, $"Falha ao salvar resultado para a mensagem {message.Entity.MessageToUpdate.Id} no arquivo temporário.", ex);

                throw;
            }
        }
    }
}
