/*
 * Sends a payroll event to the eContador API and normalizes the reply into an ApiEventosReponse
 * with a numeric Status and a Message. Inputs are checked and the URL is built from configuration
 * before a token and tenant are requested. Exceptions are logged and reported as status 400 with
 * the exception text and the current time.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.EventosFolhaNet
{
    public class IntegracaoEventoCommunication : IApiEventosRepository
    {
        private readonly ITokenService _iTokenService;
        private readonly IConfigBuilder _configBuilder;
        private readonly ILogging _logging;
        
        public IntegracaoEventoCommunication(ITokenService iTokenService, IConfigBuilder configBuilder, ILogging logging)
        {
            _iTokenService = iTokenService;
            _configBuilder = configBuilder;
            _logging = logging;
        }

        public ApiEventosReponse CadastrarOuAtualizar(string codigoCrm, string cnpj, ApiEventosRequest apiRequest)
        {
            // Created before the try so the catch and finally always have an object to fill and
            // read.
            var output = new ApiEventosReponse();

            try
            {
                if (string.IsNullOrEmpty(codigoCrm) ||
                    string.IsNullOrEmpty(cnpj) ||
                    apiRequest == null)
                {
                    throw new Exception("Parâmetros inválidos.");
                }

                var urlBase = _configBuilder.GetByName("UrlApiEContador");

                if (string.IsNullOrEmpty(urlBase))
                {
                    throw new Exception("URL eContador não configurada.");
                }

                var endPoint = _configBuilder.GetByName("EndPointApiFolhaNetSubirEvento");

                if (string.IsNullOrEmpty(endPoint))
                {
                    throw new Exception("URL endpoint cadastro/atualização eventos FolhaNet não configurado.");
                }

                var url = $"{urlBase}{endPoint}";

                var (token, crmTenant) = _iTokenService.GetToken(codigoCrm, cnpj);

                using (var httpClient = new HttpClient())
                {
                    // ServicePointManager.SecurityProtocol is static, so this assignment sets TLS
                    // 1.2 for the whole process, not only for this request.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);               

                    var content = new StringContent(JsonConvert.SerializeObject(apiRequest), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", crmTenant);

                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(url, UriKind.Absolute));
                    httpRequestMessage.Content = content;

                    var result = httpClient.SendAsync(httpRequestMessage).Result;

                    var resultContent = result.Content.ReadAsStringAsync().Result;

                    // A non-JSON body throws here and is reported as status 400. A body of JSON
                    // null becomes an empty response.
                    output = JsonConvert.DeserializeObject<ApiEventosReponse>(resultContent) ?? new ApiEventosReponse();

                    // A Status sent in the body is kept. If the body left it at 0, the HTTP result
                    // decides: a 500 reply without a status yields 500, and any 2xx reply yields
                    // 200.
                    output.Status = output.Status == 0 ? (result.IsSuccessStatusCode ? 200 : (int)result.StatusCode) : output.Status;
                    // Only a status of exactly 200 gets the fixed success text. Any other status
                    // keeps the body's message, so a body reporting 201 passes the API text
                    // through.
                    output.Message = output.Status == 200 ? "Integração realizada com sucesso." : output.Message;

                    return output;
                }
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                output.Status = (int)System.Net.HttpStatusCode.BadRequest;
                output.Message = e.Message;
                output.TimeStamp = DateTime.Now;
                return output;
            }
            finally
            {
                // Receives the success text, the API message or the exception text.
                _iTokenService.Clear(output.Message);
            }
        }
    }
}
