/*
 * Recovers temporary records left behind when message processing never finished. Handle runs two
 * passes in order. First, batch records from the previous session have their unresolved messages
 * re-enqueued. Then result records selected by age have their saved outcome written back to the
 * message. Each pass loads records through ObtemToken and processes them one at a time. It deletes
 * or keeps each record according to the shared _isDelete flag, which is reset to true per record
 * and cleared by retryable failures. Kept records get a higher RetryCount and are saved again.
 * Cancellation is checked before each load and each record, leaving the rest for a later run.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.ValueObjects;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Handler
{
      
    public class MessageStuckRecoveryHandler : CommandHandler<MessageStuckRecoveryCommand>
    {
        #region Private and protected properties

        private readonly IBusQueryHandler _busQueryHandler;
        private readonly IMessageTempRepository _messageTempRepository;

        /// <summary>
        /// Age used to select records in the regular pass. It also appears, as whole hours, in the
        /// failure text written by ProcessBatchModel.
        /// </summary>
        private readonly TimeSpan _tempFilesAge = TimeSpan.FromHours(12);

        private readonly IIntegraLogger _logger;
        private readonly IDateTimeRepository _dateTimeRepository;

        /// <summary>
        /// Per-record outcome shared by the processing helpers and UpdateOrDeleteTempContent: true
        /// deletes the record, false keeps it for another attempt. Because this is instance state,
        /// two concurrent Handle calls on one instance would share it.
        /// </summary>
        private bool _isDelete = true;

        #endregion

        #region Constructor

        public MessageStuckRecoveryHandler(
            IBusHandler bus,
            IBusQueryHandler busQueryHandler,
            IIntegraLogger logger,
            IMessageTempRepository messageTempRepository,
            IDateTimeRepository dateTimeRepository) : base(bus)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException("busQueryHandler");
            _logger = logger ?? throw new ArgumentNullException("logger");
            _messageTempRepository = messageTempRepository ?? throw new ArgumentNullException("messageTempRepository");
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException("dateTimeRepository");
        }

        #endregion

        #region Implementation of CommandHandler

        public override Task Handle(MessageStuckRecoveryCommand message)
        {
            ProcessTemporaryFiles(message);

            // All work is done synchronously before a completed task is returned.
            return Task.FromResult(0);
        }

        #endregion

        #region Private methods

        private void ProcessTemporaryFiles(MessageStuckRecoveryCommand message)
        {
            HandleResilientTempFiles(message);
            HandleRegularTempFiles(message);
        }

        private void HandleResilientTempFiles(MessageStuckRecoveryCommand message)
        {
            // Reads records tied to the previous session with no age filter. Of these, only batch
            // records are processed in the loop below.
            var previousTempIds = _messageTempRepository.GetIdsPreviousSession();
            var tempContents = ObtemToken(previousTempIds, message);

            foreach (var tempContent in tempContents.Where(c => c.ContentType == MessageTempBatchModel.ContentTypeValue))
            {
                if (message.CancellationToken.IsCancellationRequested) { break; }

                // Reset before each record, so a failure on an earlier record does not cause this
                // one to be kept.
                _isDelete = true;
                ProcessBatchContentWithResilience(tempContent);
                UpdateOrDeleteTempContent(tempContent);
            }
        }

        private void HandleRegularTempFiles(MessageStuckRecoveryCommand message)
        {

            // Records are chosen by _tempFilesAge, and only result records are processed here.
            // Batch records loaded by this pass are skipped by the filter and are neither deleted
            // nor updated.
            var tempIds = _messageTempRepository.GetIdsWithAge(_tempFilesAge);

            var tempContents = ObtemToken(tempIds, message);

            foreach (var tempContent in tempContents.Where(c => c.ContentType == MessageTempResultModel.ContentTypeValue))
            {
                if (message.CancellationToken.IsCancellationRequested) { break; }

                _isDelete = true;
                ProcessTempContent(tempContent);
                UpdateOrDeleteTempContent(tempContent);
            }
        }

        private void ProcessTempContent(MessageTempBaseModel tempContent)
        {
            // Dispatches on the record's runtime type. A record of neither type is not processed,
            // and only the caller's delete or update applies to it.
            if (tempContent is MessageTempResultModel result)
            {
                ProcessResultModel(result);
            }
            else if (tempContent is MessageTempBatchModel batch)
            {
                ProcessBatchModel(batch);
            }
        }

        /// <summary>
        /// Re-enqueues the batch's messages that still have no result. If reading them failed,
        /// GetMessagesList has already cleared _isDelete; if enqueueing fails, the flag is cleared
        /// here. Either way the record is kept for retry. An empty list, meaning every message
        /// already has a result, leaves the record to be deleted.
        /// </summary>
        private void ProcessBatchContentWithResilience(MessageTempBaseModel tempBase)
        {
            var batch = tempBase as MessageTempBatchModel;

            IEnumerable<MessageModel> messages = GetMessagesList(batch);

            if (messages != null && messages.Any())
            {
                try
                {
                    bus.SendCommand(new MessagePluginEnqueueCommand(new MessagePluginEnqueueModel() { Messages = messages }));
                }
                catch (Exception ex)
                {
                    _logger.Error(GetType().Name, "Falha ao retornar mensagens para fila.", ex);
                    _isDelete = false;
                }
            }
        }

        private void ProcessResultModel(MessageTempBaseModel tempBase)
        {
            var tempResult = tempBase as MessageTempResultModel;

            // GetMessage returns null when the message is missing or cannot be read, and then
            // nothing is sent.
            MessageModel message = GetMessage(tempResult.Database, tempResult.MessageId);

            // The saved outcome is written only when the message has no result yet, so replaying a
            // record never replaces an existing result.
            if (message != null && message.Result is null)
            {
                var resultModel = new MessageUpdateResultModel()
                {
                    MessageToUpdate = message,
                    ResultDateTime = tempResult.ResultDateTime,
                    DeliveryDateTime = tempResult.DeliveryDateTime,
                    Success = tempResult.Success,
                    CanRetry = tempResult.CanRetry,
                    Messages = tempResult.Messages
                };

                // A failed save is only logged and _isDelete stays true, so this record is deleted
                // anyway.
                try
                {
                    bus.SendCommand(new MessageUpdateResultCommand(resultModel));
                }
                catch (Exception ex)
                {
                    // Não pôde atualizar mensagem
                    _logger.Error(GetType().Name, $"Falha ao salvar resultado da mensagem {message.Id}.", ex);
                }
            }
        }

        /// <summary>
        /// Marks every still-unresolved message of a batch record as failed and not retryable, with
        /// a fixed explanation. With _tempFilesAge at 12 hours, the text says 12 horas.
        /// </summary>
        private void ProcessBatchModel(MessageTempBaseModel tempBase)
        {
            var batch = tempBase as MessageTempBatchModel;

            IEnumerable<MessageModel> messages = GetMessagesList(batch);

            if (messages != null && messages.Any())
            {
                var messagesCurrentMessage = new[] { $"Esse item foi preparado para processamento porém não obteve um resultado dentro do tempo limite de {(int)_tempFilesAge.TotalHours} horas." +
                    " Essa situação pode ter como causa uma interrupção forçada do serviço de integração ou falha durante a gravação no banco de dados." };

                foreach (var message in messages)
                {
                    // Atualiza mensagens com resultado falho
                    var now = _dateTimeRepository.GetNow();
                    // Result time and delivery time are both the moment of this update, read
                    // separately for each message.
                    var resultModel = new MessageUpdateResultModel()
                    {
                        MessageToUpdate = message,
                        ResultDateTime = now,
                        DeliveryDateTime = now,
                        Success = false,
                        CanRetry = false,
                        Messages = messagesCurrentMessage
                    };
                    try
                    {
                        bus.SendCommand(new MessageUpdateResultCommand(resultModel));
                    }
                    catch (Exception ex)
                    {
                        // Não pôde atualizar mensagem
                        _logger.Error(GetType().Name, $"Falha ao salvar resultado da mensagem {message.Id}.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the record for each id. Result and batch records are kept; any other type is
        /// logged and deleted. On cancellation the records loaded so far are returned, and the
        /// caller's loop then stops at its own cancellation check.
        /// </summary>
        private List<MessageTempBaseModel> ObtemToken(IEnumerable<Guid> tempIds, MessageStuckRecoveryCommand message)
        {
            var tempContents = new List<MessageTempBaseModel>();

            foreach (var tempId in tempIds)
            {
                if (message.CancellationToken.IsCancellationRequested) { return tempContents; }

                MessageTempBaseModel tempContent = _messageTempRepository.GetContent(tempId);

                if (tempContent.ContentType == MessageTempResultModel.ContentTypeValue
                    || tempContent.ContentType == MessageTempBatchModel.ContentTypeValue)
                {
                    tempContents.Add(_messageTempRepository.GetContent(tempId));
                }
                else
                {
                    _logger.Error(GetType().Name, $"Tipo de conteúdo de arquivo temporário não suportado (token {tempId}).");
                    _messageTempRepository.Delete(tempId);
                }
            }

            return tempContents;
        }

        /// <summary>
        /// Reads the batch's messages without their data and keeps only those with no result yet.
        /// Any read failure returns null and clears _isDelete. This includes the 404 case, which is
        /// logged without the exception.
        /// </summary>
        private IEnumerable<MessageModel> GetMessagesList(MessageTempBatchModel temp)
        {
            IEnumerable<MessageModel> messages = null;

            try
            {
                var query = new MessageQueryDetailBulkModel()
                {
                    Database = temp.Database,
                    Ids = temp.MessageIds,
                    IncludeData = false,
                    DecompressData = false
                };

                var throughMessages = _busQueryHandler.SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(query);

                // ToList runs the filter once, so the Any check and the later loop in the callers
                // see the same set.
                messages = throughMessages.Where(m => m.Result is null).ToList();
            }
            catch (Exception ex)
            {
                // The not-found case is recognised only by "404" appearing in the exception's
                // message text.
                if (ex.Message.Contains("404"))
                {
                    _logger.Error(GetType().Name, "Falha ao ler mensagens " + string.Join<Guid>(",", temp.MessageIds) + ". " +
                    "Base de dados " + temp.Database + " ou mensagem não encontrada.");
                }
                else
                {
                    _logger.Error(GetType().Name, "Falha ao ler mensagens " + string.Join<Guid>(",", temp.MessageIds) + ".", ex);
                }

                _isDelete = false;
            }

            return messages;
        }

        /// <summary>
        /// Unlike GetMessagesList, a 404 here leaves _isDelete true, so the result record is
        /// deleted when its database or message cannot be found. Other read failures keep the
        /// record for another attempt.
        /// </summary>
        private MessageModel GetMessage(string dataBase, Guid messageId)
        {
            try
            {
                return _busQueryHandler.SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel()
                {
                    Database = dataBase,
                    Ids = new[] { messageId },
                    IncludeData = false,
                    DecompressData = false
                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("404"))
                {
                    _logger.Error(GetType().Name, $"Falha ao ler mensagem {messageId}. Base de dados {dataBase} ou mensagem não encontrada.");
                }
                else
                {
                    _logger.Error(GetType().Name, $"Falha ao ler mensagem {messageId}.", ex);
                    _isDelete = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Called after each record is processed. A kept record is saved with RetryCount one
        /// higher, for example 0 becomes 1; no upper limit is applied here.
        /// </summary>
        private void UpdateOrDeleteTempContent(MessageTempBaseModel tempContent)
        {
            // Atualiza ou deleta regitro temporário
            if (_isDelete)
            {
                _messageTempRepository.Delete(tempContent.Id);
            }
            else
            {
                tempContent.RetryCount++;
                _messageTempRepository.Update(tempContent);
            }
        }


        #endregion

    }
}
