/*
 * Drains the "send" queue in batches and forwards the queued messages to a web endpoint over the
 * bus. Execute checks the login first, then repeatedly pulls a batch with GetBatchFromQueue,
 * groups it by database, loads the full message data for each group with GetMessagesData and sends
 * one MessageSendToWebCommand per group. CheckLogin runs before the loop and again after each
 * group, and it can overwrite NumeroCol on the view model, so later sends use the refreshed value.
 * If the login is lost partway through a batch, the items of groups not yet sent go back on the
 * queue before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.API;
using Telvorix.Integra.Local.Domain.Login.Command;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessageSendDequeueAppService : IMessageSendDequeueAppService
    {
        private readonly IBusHandler _busHandler;

        private readonly IBusQueryHandler _busQueryHandler;

        private readonly IIntegraLogger _logger;

        public MessageSendDequeueAppService(IBusQueryHandler busQueryHandler, IBusHandler busHandler, IIntegraLogger logger)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Execute(MessageSendDequeueVM viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            // A failed login returns before anything is taken from the queue, so the queue is left
            // untouched.
            bool loginSuccess = await CheckLogin(viewModel).ConfigureAwait(false);
            if (!loginSuccess)
            {
                return;
            }
            _logger.Debug(this.GetType().Name, "Obtendo itens da fila para envio...");
            // The loop ends only when a fetch returns no items, and each pass sends everything it
            // fetched before asking the queue again.
            IEnumerable<MessageSendQueueDataModel> batchItems = GetBatchFromQueue(viewModel.BatchMaxBytes, viewModel.BatchMaxItems);
            while (batchItems.Any())
            {
                //Lê mensagens do banco de dados
                IEnumerable<IGrouping<string, MessageSendQueueDataModel>> gGroup = batchItems.GroupBy(batchItem => batchItem.Database);
                // GroupBy is deferred, so gGroup is enumerated again over the same batch list when
                // pending items are re-enqueued below, yielding groups in the same
                // first-occurrence order.
                foreach (IGrouping<string, MessageSendQueueDataModel> cDatabase in gGroup)
                {
                    string cDatabaseName = cDatabase.Key;
                    _logger.Debug(this.GetType().Name, $"Lendo dados das mensagens (ids: {string.Join(",", cDatabase.Select(m => m.Id.ToString()).ToArray())}).");
                    // Ids come from this group's queue items, and the data is read only from that
                    // group's database.
                    IEnumerable<MessageModel> databaseRelatedMessages = GetMessagesData(cDatabaseName, cDatabase.Select(q => q.Id).ToArray());

                    //Envia as mensagens para o webservice
                    MessageSendModel sendModel = new MessageSendModel
                    {
                        Endpoint = viewModel.Endpoint,
                        AdmEndpoint = viewModel.AdmEndpoint,
                        JwtTokenOptions = viewModel.JwtTokenOptions,
                        NumeroCol = viewModel.NumeroCol,
                        Messages = databaseRelatedMessages
                    };
                    // NumeroCol in the model comes from the view model, which the preceding
                    // CheckLogin call may have updated; the returned per-message results are not
                    // used here.
                    await _busHandler.SendCommand<IEnumerable<MessageBatchItemResultModel>, MessageSendToWebCommand>(new MessageSendToWebCommand(sendModel)).ConfigureAwait(false);
                    _logger.Debug(this.GetType().Name, "Obtendo itens da fila para envio...");
                    //Checa se o usuário ainda possui credenciais válida (caso o login seja dinamico e as mensagens demorem para ser processadas, há a chance do token expirar)
                    bool stillLoggedIn = await CheckLogin(viewModel).ConfigureAwait(false);
                    if (!stillLoggedIn)
                    {
                        //Devolve à fila os itens já retirados dos bancos seguintes, ainda não enviados
                        foreach (MessageSendQueueDataModel pending in gGroup.SkipWhile(g => g.Key != cDatabaseName).Skip(1).SelectMany(g => g))
                        {
                            // Each item goes back with only its Id and Database, flagged as
                            // Queued.
                            await _busHandler.SendCommand(new MessageSendEnqueueCommand(new MessageSendEnqueueModel { Message = new MessageModel { Id = pending.Id, Database = pending.Database, Queued = true } })).ConfigureAwait(false);
                        }
                        return;
                    }
                }
                //Obtém novos itens da fila para envio
                batchItems = GetBatchFromQueue(viewModel.BatchMaxBytes, viewModel.BatchMaxItems);
            }
            _logger.Debug(this.GetType().Name, "Nenhum item na fila para envio.");
        }

        /// <summary>
        /// Dequeues serialized items one at a time until the queue returns null or a limit is
        /// reached. Limits are checked after adding an item, so a batch can exceed batchMaxBytes by
        /// its last item: with a 1000-byte cap and 400-byte items, three items totalling 1200 bytes
        /// are taken. Because this is a do-while, one item is still dequeued when batchMaxItems is
        /// zero.
        /// </summary>
        private IEnumerable<MessageSendQueueDataModel> GetBatchFromQueue(int batchMaxBytes, int batchMaxItems)
        {
            string newMessageAsJson;
            int totalSize = 0;
            List<MessageSendQueueDataModel> result = new List<MessageSendQueueDataModel>();
            do
            {
                newMessageAsJson = _busQueryHandler.SendQuery<IntegraQueueQueryVM, string>(new IntegraQueueQueryVM
                {
                    QueueName = "send"
                });
                if (newMessageAsJson != null)
                {
                    MessageSendQueueDataModel dbMessage = JsonConvert.DeserializeObject<MessageSendQueueDataModel>(newMessageAsJson);
                    totalSize += dbMessage.DataSize;
                    result.Add(dbMessage);
                }
            }
            while (newMessageAsJson != null && totalSize < batchMaxBytes && result.Count < batchMaxItems);
            return result;
        }

        private IEnumerable<MessageModel> GetMessagesData(string database, IEnumerable<Guid> ids)
        {
            _logger.Debug(this.GetType().Name, $"Obtendo dados para as mensagens {(ids == null ? string.Empty : string.Join(",", ids))}.");
            // A single bulk query returns the data for all ids with the payload included but left
            // compressed.
            return _busQueryHandler.SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel
            {
                Database = database,
                Ids = ids,
                IncludeData = true,
                DecompressData = false
            });
        }

        private async Task<bool> CheckLogin(MessageSendDequeueVM viewModel)
        {
            // A static token needs no check and always counts as logged in.
            if (viewModel.JwtTokenOptions.GrantType == Core.Domain.Models.JwtTokenGrantType.StaticToken)
            {
                return true;
            }
            var checkLoginResult = await _busHandler
                .SendCommand<LoginInfoModel, LoginCheckCommand>(new LoginCheckCommand(viewModel.JwtTokenOptions))
                .ConfigureAwait(false);
            // A null result from LoginCheckCommand is treated as a failed login.
            if (checkLoginResult == null)
            {
                return false;
            }
            // The view model is shared across the whole Execute run, so this value is used by
            // every later send.
            viewModel.NumeroCol = checkLoginResult.NumeroCol;
            return true;
        }
    }
}
