using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.PrevisoesFerias;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.PrevisoesFerias
{
    /// <summary>
    /// Classe responsável por realizar chamadas HTTP para a API externa do eContador, focada em Previsões de Férias.
    /// Utiliza injeção de dependência para serviços de token, configuração e logging.
    /// </summary>
    public class PrevisaoFeriasCommunication : IApiPrevisaoFeriasRepository
    {
        private readonly ITokenService _iTokenService;
        private readonly IConfigBuilder _configBuilder;
        private readonly ILogging _logging;

        /// <summary>
        /// Construtor que injeta as dependências necessárias para o funcionamento da classe.
        /// </summary>
        /// <param name="iTokenService">Serviço responsável pela obtenção e limpeza de tokens de autenticação.</param>
        /// <param name="configBuilder">Construtor de configurações para acesso a parâmetros da aplicação.</param>
        /// <param name="logging">Serviço de logging para rastreamento de exceções.</param>
        public PrevisaoFeriasCommunication(
            ITokenService iTokenService,
            IConfigBuilder configBuilder,
            ILogging logging)
        {
            _iTokenService = iTokenService;
            _configBuilder = configBuilder;
            _logging = logging;
        }

        /// <summary>
        /// Realiza a solicitação para salvar ou atualizar uma previsão de férias na API externa.
        /// Os parâmetros principais incluem o código CRM, o CNPJ e os dados da previsão de férias (<paramref name="apiRequest"/>).
        /// </summary>
        /// <param name="codigoCrm">Código CRM associado à empresa na qual a previsão de férias será salva.</param>
        /// <param name="cnpj">CNPJ da empresa associada à previsão de férias.</param>
        /// <param name="apiRequest">
        /// Objeto contendo os dados da previsão de férias a serem salvos ou atualizados,
        /// incluindo informações como tipo de ocorrência, datas de início e fim, entre outros.
        /// </param>
        /// <returns>
        /// Mensagem indicando o resultado da operação.
        /// </returns>
        public string SalvarOuAtualizarProvisaoDeFerias(string codigoCrm, string cnpj, ApiPrevisaoFeriasRequest apiRequest)
        {
            // Only MensagemError is returned. On 200 it holds whatever the API sent in that field,
            // possibly null. On any other status it holds the raw body, and on an exception it
            // holds the exception text. The method never throws.
            var objRetorno = new ApiPrevisaoFeriasResponse();
            try
            {
                if (string.IsNullOrEmpty(codigoCrm) || 
                    string.IsNullOrEmpty(cnpj)      ||
                    apiRequest == null)
                {
                    throw new Exception("Parâmetros inválidos.");
                }
                var urlApi = _configBuilder.GetByName("UrlApiEContador");
                if (string.IsNullOrEmpty(urlApi))
                {
                    throw new Exception("URL eContador não configurada.");
                }
                var urlEndpointCadastrar = _configBuilder.GetByName("EndPointApiPrevisaoFeriasSalvarOuAtualizar");
                if (string.IsNullOrEmpty(urlEndpointCadastrar))
                {
                    throw new Exception("URL endpoint cadastrar Previsão de Férias não configurado.");
                }

                // Plain concatenation, so the slash between base and endpoint must come from
                // configuration.
                var url = urlApi + urlEndpointCadastrar;
                var tokenServices = _iTokenService.GetToken(codigoCrm, cnpj);
                // The first tuple item is the bearer token and the second is the Tenant header
                // value.
                var tokenContas = tokenServices.tokenContas;
                var tokenTenant = tokenServices.tokenTennatCliente;


                // SecurityProtocol is not set here, so this client uses whatever process-wide
                // value is in effect when the request runs.
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenContas);

                    var content = new StringContent(JsonConvert.SerializeObject(apiRequest),
                        Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", tokenTenant);

                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(url, UriKind.Absolute))
                        { Content = content };

                    var responseMessage = httpClient.SendAsync(httpRequestMessage).Result;
                    var responseAsString = responseMessage.Content.ReadAsStringAsync().Result;

                    // A non-200 response does not throw. The caller receives the response body as
                    // the message, not an exception text.
                    objRetorno = responseMessage.StatusCode == HttpStatusCode.OK
                        ? JsonConvert.DeserializeObject<ApiPrevisaoFeriasResponse>(responseAsString) ?? new ApiPrevisaoFeriasResponse()
                        : new ApiPrevisaoFeriasResponse
                        { Status = responseMessage.StatusCode.ToString(), MensagemError = responseAsString };

                    return objRetorno.MensagemError;
                }
            }
            catch (Exception ex)
            {
                _logging.TrackException(GetType().Name, ex);
                // Status is left unset on this path, and nothing is returned but the message.
                objRetorno.MensagemError = ex.Message;
                return objRetorno.MensagemError;
            }
            finally
            {
                // On a 200 response with no error field, Clear receives null.
                _iTokenService.Clear(objRetorno.MensagemError);  
            }
        }
    }
}
