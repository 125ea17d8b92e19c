/*
 * Pulls new messages from the server and stores them locally, with internal command messages
 * handled apart from the rest. Pull validates its arguments and checks login, which for non-static
 * tokens also overwrites config.NumeroCol. It then sends a database connection test query and
 * queries for posted messages. Each post is copied into a MessageModel. Messages whose source
 * system and type both equal the command constants go to a MessageInternalCommand, and the rest go
 * to a MessageAddPullingCommand. A failure while handling internal commands is logged and does not
 * stop external messages from being saved. Pull returns true whenever at least one post was
 * received.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Login.Command;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessagePullingAppService : IMessagePullingAppService
    {
        #region consts

        /// <summary>
        /// Parsed again on each IsInternalCommand call; a message counts as internal only when its
        /// SourceSystem equals this value and its Type equals CommandIntegraType.
        /// </summary>
        private const string CommandIntegraSourceSystem = "cccccccc-cccc-cccc-cccc-cccccccccccc";

        private const string CommandIntegraType = "cccccccc-cccc-cccc-cccc-cccccccccccc";

        #endregion consts

        private readonly IBusHandler _busHandler;

        private readonly IBusQueryHandler _busQueryHandler;

        private readonly IIntegraLogger _logger;

        public MessagePullingAppService(IBusQueryHandler busQueryHandler, IBusHandler busHandler, IIntegraLogger logger)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<bool> Pull(MessagePullingQueryVM vm, MessagePullingQueryConfigVM config)
        {
            if (vm == null)
            {
                throw new ArgumentNullException(nameof(vm));
            }
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            // CheckLogin runs before the commands below because it may replace config.NumeroCol,
            // which both commands send as NumeroCol.
            bool loginSuccess = await CheckLogin(config).ConfigureAwait(false);
            if (!loginSuccess)
            {
                return false;
            }
            EnvironmentDataBaseConnectionTestModel testConnectionCommand = new EnvironmentDataBaseConnectionTestModel();
            // The returned bool is not used; Pull goes on whatever value comes back.
            _busQueryHandler.SendQuery<EnvironmentDataBaseConnectionTestModel, bool>(testConnectionCommand);
            _logger.Debug(this.GetType().Name, "Obtendo novas mensagens do servidor...");
            //Obtém os dados a serem retornados
            MessagePullingResultVM pulledData = _busQueryHandler.SendQuery<MessagePullingQueryCompleteVM, MessagePullingResultVM>(new MessagePullingQueryCompleteVM { Data = vm, Config = config });
            // A false return covers both a failed login and an empty or null pull, so callers
            // cannot tell the two apart from the result.
            if (pulledData == null || !pulledData.Posts.Any())
            {
                return false;
            }
            // ToArray materialises the copies once, so both filters below and their Any calls work
            // on the same MessageModel instances instead of re-running the projection.
            MessageModel[] pulledMessages = pulledData.Posts.Select(message => new MessageModel()
            {
                Id = message.PostGuid,
                CreationDateTime = message.DataHoraCriacao,
                Compression = message.Compressao,
                Data = message.Data,
                Grouper = message.Agrupador,
                Plugin = message.Plugin,
                PluginQueue = message.PluginQueue,
                Properties = message.Propriedades,
                Protocol = message.Protocolo,
                OfferReturn = message.OfertaRetornoGuid,
                SourceSystem = message.SistemaOrigem,
                SourceSystemName = message.SistemaOrigemDescricao,
                System = message.SistemaDestino,
                SystemName = message.SistemaDestinoDescricao,
                Type = message.TipoMensagem
            }).ToArray();
            try
            {
                // The Where is lazy, so Any and the command handler each re-run the GUID test when
                // they enumerate.
                IEnumerable<MessageModel> internalMessages = pulledMessages.Where(m => this.IsInternalCommand(m));
                if (internalMessages.Any())
                {
                    // Both NumeroCol values travel with the messages: the local one from config
                    // and the one returned with the pulled data. The same IsInternalCommand test
                    // is also handed to the command.
                    await this._busHandler.SendCommand(new MessageInternalCommand(new MessageAddPullingModel { NumeroCol = config.NumeroCol, PulledNumeroCol = pulledData.NumeroCol, PulledMessages = internalMessages })
                    {
                        IsInternalCommand = this.IsInternalCommand
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed here, so external messages are still saved
                // and Pull still returns true.
                this._logger.Error(this.GetType().Name, "Falha ao processar comandos internos.", ex);
            }
            // This is the exact complement of the internal filter, so each pulled message goes to
            // one command only. For example, three posts where one matches both GUIDs give one
            // internal and two external messages.
            IEnumerable<MessageModel> externalMessages = pulledMessages.Where(m => !this.IsInternalCommand(m));
            if (externalMessages.Any())
            {
                //salva os itens
                await _busHandler.SendCommand(new MessageAddPullingCommand(new MessageAddPullingModel { NumeroCol = config.NumeroCol, PulledNumeroCol = pulledData.NumeroCol, PulledMessages = externalMessages })).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// A static token skips the bus and leaves config.NumeroCol as supplied. Otherwise a
        /// non-null login result both confirms the login and sets NumeroCol for the rest of Pull.
        /// </summary>
        private async Task<bool> CheckLogin(MessagePullingQueryConfigVM config)
        {
            if (config.JwtTokenOptions.GrantType == Core.Domain.Models.JwtTokenGrantType.StaticToken)
            {
                return true;
            }
            LoginInfoModel checkLoginResult = await _busHandler.SendCommand<LoginInfoModel, LoginCheckCommand>(new LoginCheckCommand(config.JwtTokenOptions)).ConfigureAwait(false);
            if (checkLoginResult == null)
            {
                return false;
            }
            config.NumeroCol = checkLoginResult.NumeroCol;
            return true;
        }

        /// <summary>
        /// Both fields must match; a message with the command source system but another type is
        /// treated as external.
        /// </summary>
        private bool IsInternalCommand(MessageModel message)
        {
            Guid commandSourceSystem = Guid.Parse(CommandIntegraSourceSystem);
            Guid commandType = Guid.Parse(CommandIntegraType);
            if (message.SourceSystem == commandSourceSystem &&
                message.Type == commandType)
            {
                return true;
            }
            return false;
        }
    }
}
