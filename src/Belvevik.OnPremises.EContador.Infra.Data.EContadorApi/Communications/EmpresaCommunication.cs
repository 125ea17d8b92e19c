/*
 * Sends company create-or-update and delete requests to the eContador API as JSON POSTs. Each call
 * first asks the token service for the cached accounts token and a newly requested tenant token.
 * It sends the first as a Bearer header and the second as a Tenant content header, then blocks
 * until the reply body arrives. Errors come back as the exception's message string instead of
 * being thrown. Only the add path passes the API's message to the token service, so that an
 * invalid-tenant reply can reset the cached token.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications
{
    public class EmpresaCommunication : IApiEmpresasRepository
    {
        private readonly ITokenService _iTokenService;
        private readonly string _urlCadastrarEmpresa;
        private readonly string _urlExcluirEmpresa;

        public EmpresaCommunication(ITokenService iTokenService, IConfigBuilder configBuilder)
        {
            _iTokenService = iTokenService;
            // Both URLs are built once here by plain concatenation of the base URL and the
            // endpoint setting, so any separating slash must already be in the configuration
            // values.
            _urlCadastrarEmpresa = configBuilder.GetByName("UrlApiEContador") + configBuilder.GetByName("EndPointApiEmpresaCadastrarOuAtualizar");
            _urlExcluirEmpresa = configBuilder.GetByName("UrlApiEContador") + configBuilder.GetByName("EndPointApiEmpresaExcluir");
        }

        public string AddApiEmpresas(string codigoCrm, string cnpj, ApiEmpresasRequest objEmpresa)
        {
            ApiEmpresasResponse objRetorno = null;

            try
            {
                var tokenServices = _iTokenService.GetToken(codigoCrm, cnpj);
                var tokenContas = tokenServices.tokenContas;
                var tokenTenant = tokenServices.tokenTennatCliente;

                using (var httpClient = new HttpClient())
                {
                    // ServicePointManager.SecurityProtocol is static and applies to the whole
                    // process, not only to this client.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenContas);
                    var content = new StringContent(JsonConvert.SerializeObject(objEmpresa), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", tokenTenant);
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(_urlCadastrarEmpresa, UriKind.Absolute)) { Content = content };
                    // The body is read and parsed whatever the status code. A body that
                    // deserializes to null makes the method return null.
                    var responseMessage = httpClient.SendAsync(httpRequestMessage).Result.Content.ReadAsStringAsync().Result;
                    objRetorno = JsonConvert.DeserializeObject<ApiEmpresasResponse>(responseMessage);
                    return objRetorno?.Mensagem;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // Runs on both success and failure. After an exception objRetorno is still null,
                // so Clear receives null and does nothing.
                _iTokenService.Clear(objRetorno?.Mensagem);
            }
        }

        public string RemoveApiEmpresas(string codigoCrm, string cnpj, ApiEmpresasRequest objEmpresa)
        {
            try
            {
                var tokenServices = _iTokenService.GetToken(codigoCrm, cnpj);
                var tokenContas = tokenServices.tokenContas;
                var tokenTenant = tokenServices.tokenTennatCliente;

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenContas);
                    var content = new StringContent(JsonConvert.SerializeObject(objEmpresa), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", tokenTenant);
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(_urlExcluirEmpresa, UriKind.Absolute)) { Content = content };
                    // Returns the raw response body with no parsing and no Clear call, so an
                    // invalid-tenant reply here does not reset the cached accounts token.
                    return httpClient.SendAsync(httpRequestMessage).Result.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
