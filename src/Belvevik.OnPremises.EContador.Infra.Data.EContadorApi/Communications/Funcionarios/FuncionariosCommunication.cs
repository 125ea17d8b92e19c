/*
 * Sends employee operations to the eContador API: registration or update, leave and return,
 * dismissal and deletion. Each public method passes a configuration key and its request to
 * EnviarRequisicao. EnviarRequisicao validates the inputs, resolves the URL through RetornarUrl
 * and posts JSON with token and tenant. It returns an ApiFuncionariosResponse, and callers get
 * back only its Mensagem. Errors are logged, and their text is returned as that message.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Funcionarios;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.Funcionarios
{
    public class FuncionariosCommunication : IApiFuncionariosRepository
    {
        private readonly ITokenService _iTokenService;
        private readonly IConfigBuilder _configBuilder;
        private readonly ILogging _logging;

        public FuncionariosCommunication(ITokenService iTokenService, IConfigBuilder configBuilder, ILogging logging)
        {
            _iTokenService = iTokenService;
            _configBuilder = configBuilder;
            _logging = logging;
        }

        /// <summary>
        /// The string argument is the name of a configuration setting, not a path. RetornarUrl
        /// looks it up.
        /// </summary>
        public string AfastarRetornar(string codigoCrm, string cnpj, ApiFuncionariosAfastarRequest funcionarioRequest)
        {
            return EnviarRequisicao("EndPointApiFuncionariosAfastarRetornar", codigoCrm, cnpj, funcionarioRequest)
                .Mensagem;
        }

        public string CadastrarOuAtualizar(string codigoCrm, string cnpj, ApiFuncionariosCadastroRequest funcionarioRequest)
        {
            return EnviarRequisicao("EndPointApiFuncionariosCadastrarOuAtualizar", codigoCrm, cnpj, funcionarioRequest)
                .Mensagem;
        }

        public string Demitir(string codigoCrm, string cnpj, ApiFuncionariosDemitirRequest funcionarioRequest)
        {
            return EnviarRequisicao("EndPointApiFuncionariosDemitir", codigoCrm, cnpj, funcionarioRequest).Mensagem;
        }

        public string Excluir(string codigoCrm, string cnpj, ApiFuncionariosCadastroRequest funcionarioRequest)
        {
            return EnviarRequisicao("EndPointApiFuncionariosExcluir", codigoCrm, cnpj, funcionarioRequest).Mensagem;
        }

        /// <summary>
        /// Throws for an empty CRM code or CNPJ or a null request. EnviarRequisicao catches the
        /// throw like any other failure.
        /// </summary>
        private void ValidarParametros(string codigoCrm, string cnpj, Object request)
        {
            if (string.IsNullOrEmpty(codigoCrm) || string.IsNullOrEmpty(cnpj) || request == null)
            {
                throw new Exception("Parâmetros inválidos.");
            }
        }

        /// <summary>
        /// Joins the base URL and the configured path with no separator. The error text names the
        /// key, for example "URL endpoint EndPointApiFuncionariosDemitir não configurado.".
        /// </summary>
        private string RetornarUrl(string endPoint)
        {
            var urlBase = _configBuilder.GetByName("UrlApiEContador");

            if (string.IsNullOrEmpty(urlBase))
            {
                throw new Exception("URL eContador não configurada.");
            }

            var endPointRequest = _configBuilder.GetByName(endPoint);

            if (string.IsNullOrEmpty(endPointRequest))
            {
                throw new Exception($"URL endpoint {endPoint} não configurado.");
            }

            return $"{urlBase}{endPointRequest}";
        }

        /// <summary>
        /// Validation and URL lookup run inside the try, so every failure, including bad arguments,
        /// is logged and returned rather than thrown.
        /// </summary>
        private ApiFuncionariosResponse EnviarRequisicao(string endPoint, string codigoCrm, string cnpj, object funcionarioRequest)
        {
            var output = new ApiFuncionariosResponse();

            try
            {
                ValidarParametros(codigoCrm, cnpj, funcionarioRequest);

                var url = RetornarUrl(endPoint);                

                var (token, crmTenant) = _iTokenService.GetToken(codigoCrm, cnpj);

                using (var httpClient = new HttpClient())
                {
                    // Sets TLS 1.2 for the whole process through the static ServicePointManager,
                    // on every call.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    var content = new StringContent(JsonConvert.SerializeObject(funcionarioRequest), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", crmTenant);

                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(url, UriKind.Absolute));
                    httpRequestMessage.Content = content;

                    var result = httpClient.SendAsync(httpRequestMessage).Result;

                    var resultContent = result.Content.ReadAsStringAsync().Result;

                    // Only an exact 200 counts as success. A 201, a 204 or any error status throws
                    // with the raw body as its message, so callers receive the API text unchanged.
                    if (result.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception(resultContent);
                    }

                    ApiFuncionariosResponse apiResponse;

                    // A 200 reply containing this text is not parsed as JSON. The raw body becomes
                    // Mensagem and Status becomes "OK".
                    if (resultContent.ToString().Contains("Funcionário não encontrado."))
                    {
                        apiResponse = new ApiFuncionariosResponse();
                        apiResponse.Status = result.StatusCode.ToString();
                        apiResponse.Mensagem = resultContent;
                    }
                    else
                    {                       
                        // JSON null becomes an empty response object. A non-JSON body throws and
                        // is reported through the catch.
                        apiResponse = JsonConvert.DeserializeObject<ApiFuncionariosResponse>(resultContent) ?? new ApiFuncionariosResponse();
                    }

                    output = apiResponse;

                    return output;
                }
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                // Status is stored as text, so a failure reads "BadRequest" whatever the actual
                // HTTP status was.
                output.Status = HttpStatusCode.BadRequest.ToString();
                output.Mensagem = e.Message;
                output.TimeStamp = DateTime.Now.ToString();
                return output;
            }
            finally
            {
                _iTokenService.Clear(output.Mensagem);
            }
        }
    }
}
