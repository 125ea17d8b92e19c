/*
 * Sends tax declarations parsed from local XML files to a remote API, refreshes a local cache of
 * declaration records from that API, asks the API to delete one record, and updates the
 * per-declaration sync history. The HTTP client, the cache repository (records by id) and the
 * history repository (records by exercise year and CPF) are injected, and the retry limit is read
 * from configuration at construction. UploadDeclaracaoToCloud parses the file through
 * XmlDeclaracaoReader and keeps the last raw response text in ResponseHttpText.
 * updateStatusOfDeclarcao writes status changes and publishes a tray refresh event whenever the
 * save affects rows.
 */
using AutoMapper;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Telvorix.AnalirLight.Contracts;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Messaging;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Services;
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Core.Extensions;
using Telvorix.AnalirLight.Core.Infra;
using Telvorix.AnalirLight.Data.Models;
using Telvorix.AnalirLight.Domain.Services;
using Telvorix.AnalirLight.Messaging;
using Telvorix.AnalirLight.Resources;

namespace Telvorix.AnalirLight.Domain.AppServices
{
    public partial class DeclaracaoService : IAppService<DeclaracaoCommand>
    {
        private readonly IDeclaracaoArquivoCacheRepository _declaracaoCacheRepository;
        private readonly IDeclaracaoArquivoSincronizarRepository _declaracaoHistoryRepository;
        private readonly IRepository _repository;
        private IHttpServiceClient<DeclaracaoServiceClientInitializer> _client;
        private const int BlockSize = 1048567;

        /// <summary>
        /// Holds the cache record most recently loaded by DeleteDeclaracaoArquivo.
        /// </summary>
        DeclaracaoArquivoDetail declaracaoDetail;
        private readonly IEventBus _eventBus;
        private bool _hasError { get; set; }
        public int MaxRetryCount { get; }
        /// <summary>
        /// Raw response text from the client after the last upload that reached the API. It stays
        /// null until then and is left untouched when the upload returns a locally built
        /// BadRequest.
        /// </summary>
        public string ResponseHttpText { get; private set; }
        private ILogger _logger;

        public DeclaracaoService(IDeclaracaoArquivoCacheRepository declaracaoCacheRepository, IDeclaracaoArquivoSincronizarRepository declaracaoHistoryRepository, IRepository repository, IHttpServiceClient<DeclaracaoServiceClientInitializer> client, IEventBus eventBus, ILogger logger)
        {
            _eventBus = eventBus;
            _declaracaoCacheRepository = declaracaoCacheRepository;
            _declaracaoHistoryRepository = declaracaoHistoryRepository;
            _repository = repository;
            _client = client;
            _logger = logger;
            var _config = TelvorixDepedencyContainer.Get<IConfigurationLocator>();
            // Convert.ToInt32 turns a null setting into 0 and throws FormatException on
            // non-numeric text, so a bad value fails here in the constructor.
            MaxRetryCount = Convert.ToInt32(_config.GetConfigValue("Telvorix.MaxRetryCount"));
        }

        private string azurePublicationId = string.Empty;
        /// <summary>
        /// Supplies the login written to AtualizadoPor when a retry count is recorded.
        /// </summary>
        UserContext userContext = new UserContext();

        /// <summary>
        /// Loads the history entry by exercise year and CPF and overwrites its Status with the
        /// given message. Without syncCount, nothing else on the entry changes.
        /// </summary>
        private void updateStatusOfDeclarcao(Data.Models.Declaracao declaracao, string message, int? syncCount = null)
        {
            var historicoDeclaracao = _declaracaoHistoryRepository.Get(declaracao.AnoExercicio, declaracao.Cpf);
            historicoDeclaracao.Status = message;

            // A retry call also records the attempt number, the time of the attempt and the acting
            // login.
            if(syncCount.HasValue)
            {
                historicoDeclaracao.retryCount = syncCount.Value;
                // Stored as text, using the local time and the current culture's default date-time
                // format.
                historicoDeclaracao.UltimaDataSincronizar = DateTime.Now.ToString();
                historicoDeclaracao.AtualizadoPor = userContext.Login;
            }
            var intOperationAffected = _declaracaoHistoryRepository.Save(historicoDeclaracao);
            // The tray refresh is published only when the repository reports at least one affected
            // row.
            if(intOperationAffected > 0)
            {
                _eventBus.Publish(new TrayDataRefreshNotificationEvent());
            }
        }

        private async Task<HttpResponseMessage> UploadDeclaracaoToCloud(Data.Models.Declaracao declaracao)
        {
            var dadosImportacaoContribuinte = new XmlDeclaracaoReader(declaracao.Path).GetDadosContribuinteXml();
            dadosImportacaoContribuinte.AnoExercicio = declaracao.AnoExercicio;
            if(dadosImportacaoContribuinte == null)
            {
                _logger.Info("dadosImportacaoContribuinte está nulo. Nome Arquivo: " + declaracao.ArquivoNome);
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            // The reader turns missing attributes into empty strings, so a file without CPF or
            // Nome is rejected here with a 400 and never reaches the API.
            if(string.IsNullOrEmpty(dadosImportacaoContribuinte.CPF) || string.IsNullOrEmpty(dadosImportacaoContribuinte.Nome))
            {
                _logger.Info("CPF e/ou Nome estão nulos. Nome Arquivo: " + declaracao.ArquivoNome);
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            _logger.Info("Enviando a declaração para a API. Declaração = " + declaracao.ArquivoNome);

            // Posts the parsed taxpayer data. ConfigureAwait(false) lets the rest of the method
            // continue off the caller's synchronization context.
            var result =
            await _client.InvokeAsync<ImportacaoContribuinte, HttpResponseMessage>("ImportacaoContribuinteSync", HttpMethod.Post,
            dadosImportacaoContribuinte).ConfigureAwait(false);

            // Read right after the call, so it reflects this upload's response.
            ResponseHttpText = _client.GetResponse();


            return result;
        }

        private DeclaracaoArquivoModel ReadFiles(string filePath)
        {
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using(var stream = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                // Convert.ToInt32 throws OverflowException for files longer than int.MaxValue
                // bytes.
                var fileSize = Convert.ToInt32(stream.Length);
                var attachmentData = new byte[fileSize];
                stream.Read(attachmentData, 0, fileSize);
                return new DeclaracaoArquivoModel
                {
                    ArquivoContent = attachmentData
                };
            }
        }

        public async Task GetAllDeclaracaoFromAzure()
        {
            // Fetches every declaration record from the API and hands the whole list to the cache
            // repository to reconcile.
            var liDeclaracaoArquivoDetail = await _client.InvokeAsync<System.Collections.Generic.List<DeclaracaoArquivoDetail>>("Declaracao/GetAll", HttpMethod.Get);
            _declaracaoCacheRepository.SyncDataInCacheDb(liDeclaracaoArquivoDetail);
        }

        public async Task<bool> DeleteDeclaracaoArquivo(int declaracaoId)
        {
            bool isDeleted = false;
            declaracaoDetail = _declaracaoCacheRepository.Get(declaracaoId);
            // An id unknown to the local cache returns false without any API call.
            if(declaracaoDetail == null) return isDeleted;

            // Relies on an AutoMapper mapping from DeclaracaoArquivoDetail to
            // Data.Models.Declaracao being configured on the static Mapper.
            Data.Models.Declaracao databaseModel = Mapper.Map<Data.Models.Declaracao>(declaracaoDetail);

            var response = await _client.InvokeAsync<Data.Models.Declaracao, Data.Models.ApiResponse<string>>("DeleteDeclaracaoArquivo", HttpMethod.Post, databaseModel).ConfigureAwait(false);

            // The result is the API's own success flag, not a local check.
            return response.success;
        }
    }
}
