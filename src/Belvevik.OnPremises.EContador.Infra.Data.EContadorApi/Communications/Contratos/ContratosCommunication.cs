/*
 * Posts a contract to the eContador API for creation or update and returns the raw response text.
 * Configuration supplies the base URL and endpoint, and the token service supplies the bearer
 * token and tenant. Any failure is logged and returned as the exception message instead of a
 * response body.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Contratos;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Contratos;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.Contratos
{
    public class ContratosCommunication : IApiContratosRepository
    {
        private readonly ITokenService _iTokenService;
        private readonly IConfigBuilder _configBuilder;
        private readonly ILogging _logging;

        public ContratosCommunication(ITokenService iTokenService, IConfigBuilder configBuilder, ILogging logging)
        {
            _iTokenService = iTokenService;
            _configBuilder = configBuilder;
            _logging = logging;
        }

        /// <summary>
        /// Returns a plain string that holds either the response body or an error message. The HTTP
        /// status is not checked, so an error body from the API comes back exactly like a success
        /// body.
        /// </summary>
        public string CadastrarOuAtualizar(string codigoCrm, string cnpj, ApiContratosRequest contratosRequest)
        {
            // Declared before the try so the finally can pass whatever text is returned to the
            // token service.
            var output = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(codigoCrm) ||
                    string.IsNullOrEmpty(cnpj) ||
                    contratosRequest == null)
                {
                    throw new Exception("Parâmetros inválidos.");
                }

                var urlBase = _configBuilder.GetByName("UrlApiEContador");

                if (string.IsNullOrEmpty(urlBase))
                {
                    throw new Exception("URL eContador não configurada.");
                }

                var endPoint = _configBuilder.GetByName("EndPointApiContratosCadastrarOuAtualizar");

                if (string.IsNullOrEmpty(endPoint))
                {
                    throw new Exception("URL endpoint cadastrar contratos não configurado.");
                }

                var url = $"{urlBase}{endPoint}";

                var (token, crmTenant) = _iTokenService.GetToken(codigoCrm, cnpj);

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    var content = new StringContent(JsonConvert.SerializeObject(contratosRequest), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    // The tenant is sent as a content header, not on the client's default headers.
                    content.Headers.Add("Tenant", crmTenant);

                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(url, UriKind.Absolute));
                    httpRequestMessage.Content = content;

                    // Blocks on the send and then on the body read. A network failure or timeout
                    // surfaces here and goes to the catch.
                    var result = httpClient.SendAsync(httpRequestMessage).Result;

                    var resultContent = result.Content.ReadAsStringAsync().Result;

                    output = resultContent;

                    return output;
                }
            }
            catch (Exception e)
            {
                _logging.TrackException(GetType().Name, e);
                // For example "Parâmetros inválidos." when the CRM code, CNPJ or request is
                // missing.
                output = e.Message;
                return output;
            }
            finally
            {
                _iTokenService.Clear(output);
            }
        }
    }
}
