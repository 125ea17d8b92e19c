/*
 * Sends one queued declaration and records the outcome, using the stored user context and the
 * cached declaration looked up by the command's id.
 */
using AutoMapper;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Extensions;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Resources;

namespace Telvorix.AnalirLight.Domain.AppServices
{
    public partial class DeclaracaoService
    {
        /// <summary>
        /// Uploads the taxpayer data of one cached declaration and records the outcome in its history row:
        /// synced; or, when refused, retry (the scheduler sends it again) until MaxRetryCount, then failed.
        /// </summary>
        public async Task ExecuteAsync(DeclaracaoCommand command)
        {
            // The stored user context replaces the field only when one exists; otherwise the
            // previous value stays.
            userContext = _repository.Get<UserContext>().FirstOrDefault() ?? userContext;
            declaracaoDetail = _declaracaoCacheRepository.Get(command.Id);
            // An id no longer in the cache ends the call quietly, with no status written.
            if (declaracaoDetail == null)
                return;

            var declaracao = Mapper.Map<Data.Models.Declaracao>(declaracaoDetail);
            // A missing file is recorded with the invalid-path text, and the return skips the
            // retry logic entirely.
            if (!File.Exists(declaracao.Path))
            {
                updateStatusOfDeclarcao(declaracao, MessageResources.msgFileOrPathInvalid, command.ReSyncCount);
                return;
            }

            try
            {
                var response = await UploadDeclaracaoToCloud(declaracao).ConfigureAwait(false);
                // A null response counts as success, as does any success status code; a refused
                // status throws nothing and falls through to the retry logic below.
                if (response == null || response.IsSuccessStatusCode)
                {
                    updateStatusOfDeclarcao(declaracao, MessageResources.msgSyncSuccess, command.ReSyncCount);
                    return;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.Error(ex);
                // An authorization failure is logged and broadcast so subscribers can react, then
                // treated like any other failed attempt.
                _eventBus.Publish(new UnAuthorizedAccessEventMessage());
            }
            catch (Exception ex)
            {
                _logger.Error("Falha ao enviar a declaração " + declaracao.ArquivoNome, ex);
            }

            // If MaxRetryCount were 3, counts 0 to 2 would be stored as retry, and a count of 3 or
            // more as failed, which also raises a tray error balloon.
            var failed = command.ReSyncCount >= MaxRetryCount;
            updateStatusOfDeclarcao(declaracao, failed ? MessageResources.msgSyncFailed : MessageResources.msgSyncFailRetry, command.ReSyncCount);
            if (failed)
                _eventBus.NotifyTrayError(MessageResources.msgSyncFailed, declaracao.ArquivoNome);
        }
    }
}
