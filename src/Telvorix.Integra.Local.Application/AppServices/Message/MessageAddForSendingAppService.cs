/*
 * Adds a batch of messages to local storage for sending and reports one result per input item.
 * Send first runs CheckLogin. If that fails, each item gets a failed result with the same message
 * and no command is sent. Otherwise each item is mapped to a MessageAddForSendingModel, given the
 * batch's JWT options and admin endpoint, and sent as a MessageAddForSendingCommand. A success
 * records the returned Id and Protocol. Any exception is logged and recorded as a failure, so one
 * bad item does not stop the rest, and results keep the input order.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Login.Command;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessageAddForSendingAppService : IMessageAddForSendingAppService
    {
        private readonly IBusHandler _busHandler;

        private readonly IMapper _mapper;

        private readonly IIntegraLogger _logger;

        public MessageAddForSendingAppService(IBusHandler busHandler, IMapper mapper, IIntegraLogger logger)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<IEnumerable<MessageBatchItemResultVM>> Send(MessageAddForSendingCompleteVM vm)
        {
            if (vm == null)
            {
                throw new ArgumentNullException(nameof(vm));
            }
            //Realiza o auto login caso necessário (operação usada no login do servidor para envio/obtenção de dados do cliente para o integra local)
            bool loginSuccess = await CheckLogin(vm.Config).ConfigureAwait(false);
            if (!loginSuccess)
            {
                // The projection is lazy, so the failure results are built when the caller
                // enumerates them, one per item in vm.Data.
                return vm.Data.Select(model => new MessageBatchItemResultVM
                {
                    Success = false,
                    ErrorMessage = "Nenhum usuário logado no sistema."
                });
            }
            List<MessageBatchItemResultVM> batchResult = new List<MessageBatchItemResultVM>();
            foreach (MessageAddForSendingVM itemVM in vm.Data)
            {
                try
                {
                    // The mapping sits inside the try, so a mapping failure is reported as a
                    // failed item like a send failure.
                    MessageAddForSendingModel operation = _mapper.Map<MessageAddForSendingModel>(itemVM);
                    //Configurações de ambiente
                    operation.JwtTokenOptions = vm.Config.JwtTokenOptions;
                    operation.AdmEndpoint = vm.Config.AdmEndpoint;

                    // The command is waited on synchronously with GetAwaiter().GetResult(), which
                    // rethrows the handler's exception itself rather than an AggregateException,
                    // so the catch below sees it directly.
                    MessageModel addMessageResult = _busHandler.SendCommand<MessageModel, MessageAddForSendingCommand>(new MessageAddForSendingCommand(operation)).GetAwaiter().GetResult();
                    batchResult.Add(new MessageBatchItemResultVM
                    {
                        Id = addMessageResult.Id,
                        Protocol = addMessageResult.Protocol,
                        Success = true
                    });
                }
                catch (Exception ex)
                {
                    // The caller gets only this fixed text; the exception details go to the logger
                    // alone.
                    string message = "Falha ao adicionar mensagem para envio.";
                    _logger.Error(this.GetType().Name, message, ex);
                    batchResult.Add(new MessageBatchItemResultVM
                    {
                        Success = false,
                        ErrorMessage = message
                    });
                }
            }
            return batchResult;
        }

        /// <summary>
        /// A static token grant is treated as logged in without asking the bus. Otherwise a null
        /// LoginInfoModel from LoginCheckCommand means no user is logged in. Unlike the pulling and
        /// dequeue services, this check does not copy NumeroCol back to the config.
        /// </summary>
        private async Task<bool> CheckLogin(MessageAddForSendingConfigVM config)
        {
            if (config.JwtTokenOptions.GrantType == Core.Domain.Models.JwtTokenGrantType.StaticToken)
            {
                return true;
            }
            var checkLoginResult = await _busHandler
                .SendCommand<LoginInfoModel, LoginCheckCommand>(new LoginCheckCommand(config.JwtTokenOptions))
                .ConfigureAwait(false);
            if (checkLoginResult == null)
            {
                return false;
            }
            return true;
        }
    }
}
