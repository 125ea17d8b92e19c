using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.GravarArquivoDeLog;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.NotificacaoDeRescisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.NotificacaoDeRecisao;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.NotificacaoDeRescisao
{
    /// <summary>
    /// Classe responsável por realizar chamadas HTTP para a API externa do eContador,
    /// focada no serviço de Notificações de Rescisão.
    /// </summary>
    public class NotificacaoDeRescisaoCommunication : IApiNotificacaoDeRescisaoRepository
    {
        private readonly IGravarArquivoDeLog _logger;
        private readonly IGravarArquivoDeLogRepository _logRepository;
        private readonly ITokenService _iTokenService;
        private readonly IConfigBuilder _configBuilder;
        private readonly ILogging _logging;

        /// <summary>
        /// Situation codes stored in the log entity's SituacaoId.
        /// </summary>
        private const int Integrado = 1;
        private const int ErroInclusao = 3;
        private const int RespostaVazia = 5;

        /// <summary>
        /// Construtor que injeta as dependências necessárias para o funcionamento da classe.
        /// </summary>
        /// <param name="logger">Serviço para criação de arquivos de log.</param>
        /// <param name="logRepository">Repositório para gravação de dados de log no banco de dados.</param>
        /// <param name="iTokenService">Serviço para obtenção e limpeza de tokens de autenticação.</param>
        /// <param name="configBuilder">Construtor para acessar configurações da aplicação.</param>
        /// <param name="logging">Serviço de logging para rastreamento de exceções.</param>
        public NotificacaoDeRescisaoCommunication(
            IGravarArquivoDeLog logger,
            IGravarArquivoDeLogRepository logRepository,
            ITokenService iTokenService,
            IConfigBuilder configBuilder,
            ILogging logging)
        {
            _logger = logger;
            _logRepository = logRepository;
            _iTokenService = iTokenService;
            _configBuilder = configBuilder;
            _logging = logging;
        }

        /// <summary>
        /// Baixa as notificações de rescisão disponíveis para a empresa identificada pelos parâmetros fornecidos.
        /// </summary>
        /// <param name="codigoCrm">Código CRM que identifica a empresa no sistema externo.</param>
        /// <param name="cnpj">CNPJ da empresa.</param>
        /// <returns>
        /// Uma lista com as notificações de rescisão retornadas pela API externa.
        /// </returns>
        /// <remarks>
        /// Esta operação envolve várias etapas, incluindo:
        /// - Validação dos parâmetros obrigatórios.
        /// - Obtenção do token de autenticação e tenant.
        /// - Construção e envio da requisição HTTP GET para a API externa.
        /// - Processamento da resposta JSON.
        /// - Criação de arquivo de log e registro no banco de dados.
        /// - Tratamento de exceções e limpeza do token em caso de erro.
        /// </remarks>
        public IEnumerable<ApiNotificacaoDeRescisaoResponse> BaixarNotificacaoDeRecissao(string codigoCrm, string cnpj)
        {
            try
            {
                // These checks throw inside the try, so the caller gets a one-element list
                // carrying the message instead of an exception.
                if (string.IsNullOrEmpty(codigoCrm) ||
                    string.IsNullOrEmpty(cnpj))
                {
                    throw new Exception("Parâmetros inválidos.");
                }
                var urlApi = _configBuilder.GetByName("UrlApiEContador");
                if (string.IsNullOrEmpty(urlApi))
                {
                    throw new Exception("URL eContador não configurada.");
                }

                var urlEndpointCadastrar = _configBuilder.GetByName("EndPointApiBaixarNotificacaoDeRecissao");
                if (string.IsNullOrEmpty(urlEndpointCadastrar))
                {
                    throw new Exception("URL endpoint cadastrar Previsão de Férias não configurado.");
                }

                var url =
                    urlApi + urlEndpointCadastrar;
                var tokenServices = _iTokenService.GetToken(codigoCrm, cnpj);
                var tokenContas = tokenServices.tokenContas;
                var tokenTenant = tokenServices.tokenTennatCliente;

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenContas);
                    httpClient.DefaultRequestHeaders.Add("Tenant", tokenTenant);
                    // A non-success status does not throw here. LidarComResposta turns it into an
                    // empty result.
                    var httpResponse = httpClient.GetAsync(url).Result;

                    // Log files go under the application base directory in logs/Get, one per day,
                    // named ExecutionIntegration-dd-MM-yyyy.log.
                    var directoryPath =
                        AppDomain.CurrentDomain.BaseDirectory + "logs" + Path.DirectorySeparatorChar + "Get";

                    // Criando o arquivo com a data atual
                    var formattedDate = $"{"ExecutionIntegration"}-{DateTime.Now:dd-MM-yyyy}.log";
                    var filePath = Path.Combine(directoryPath, formattedDate);

                    // Starts as Integrado. Only the non-success path in LidarComResposta changes
                    // it to ErroInclusao.
                    var logEntity = new GravarArquivoDeLogEntitie()
                    {
                        SituacaoId = Integrado,
                        DataHora = DateTime.Now,
                        FilePath = filePath
                    };

                    return LidarComResposta(httpResponse, logEntity, filePath);
                }
            }
            catch (Exception ex)
            {
                // If recording the exception throws, that exception leaves this method and the
                // token is not cleared.
                LidarComexcecao(ex);
                _iTokenService.Clear(ex.Message);
                // Exceptions are signalled through MensagemError on a single element, while HTTP
                // failures return an empty sequence, so callers must check both.
                return new[]
                {
                    new ApiNotificacaoDeRescisaoResponse()
                    {MensagemError = ex.Message}
                };
            }
        }

        /// <summary>
        /// Lida com a resposta HTTP, processa o conteúdo JSON e cria o arquivo de log.
        /// Atualiza o status de integração e limpa o token se necessário.
        /// </summary>
        /// <param name="response">Resposta HTTP da requisição.</param>
        /// <param name="logEntity">Entidade de log a ser gravada no banco.</param>
        /// <param name="filePath">Caminho do arquivo de log.</param>
        /// <returns>
        /// Lista de objetos <see cref="ApiNotificacaoDeRescisaoResponse"/> retornados pela API.
        /// </returns>
        private IEnumerable<ApiNotificacaoDeRescisaoResponse> LidarComResposta(HttpResponseMessage response,
            GravarArquivoDeLogEntitie logEntity, string filePath)
        {
            if (response.IsSuccessStatusCode)
            {
                var responseMessage = response.Content.ReadAsStringAsync().Result;
                // A body of "null" deserializes to null, which is returned as it is.
                var objRetorno = JsonConvert.DeserializeObject<List<ApiNotificacaoDeRescisaoResponse>>(responseMessage);

                // The file and database logs are written only for a non-empty list. An empty or
                // null list is returned without any logging.
                if (objRetorno?.Any() ?? false)
                {
                    _logger.CriarArquivoDeLog(responseMessage, filePath);
                    logEntity.Mensagem = "Dados salvos com sucesso.";
                    _logRepository.AdicionarLogNoBanco(logEntity, filePath);
                    // Passes the whole body, so the contas token is dropped only if the body
                    // contains the invalid-tenant-token text.
                    _iTokenService.Clear(responseMessage);
                }

                return objRetorno;
            }

            // Configura mensagem de erro na entidade
            logEntity.SituacaoId = ErroInclusao;
            logEntity.Mensagem = $"Erro na solicitação: {response.StatusCode}";
            _logRepository.AdicionarLogNoBanco(logEntity, filePath);
            // Whether this clears the token depends on the status text containing the
            // invalid-tenant-token text.
            _iTokenService.Clear(logEntity.Mensagem);
            return Enumerable.Empty<ApiNotificacaoDeRescisaoResponse>();
        }

        /// <summary>
        /// Lida com exceções que ocorrem durante a execução do método.
        /// Registra a exceção e grava informações no banco de dados.
        /// </summary>
        /// <param name="ex">Exceção capturada.</param>
        private void LidarComexcecao(Exception ex)
        {
            _logging.TrackException(GetType().Name, ex);
            var logEntity = new GravarArquivoDeLogEntitie()
            {
                SituacaoId = ErroInclusao,
                DataHora = DateTime.Now,
                Mensagem = ex.Message
            };
            // The path is empty because no log file is written for exceptions.
            _logRepository.AdicionarLogNoBanco(logEntity, string.Empty);
        }
    }
}
