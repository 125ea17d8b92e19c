/*
 * Sends user create-or-update and delete requests to the eContador API as JSON POSTs. Each call
 * gets the accounts token and a newly requested tenant token from the token service and puts them
 * in the Authorization Bearer header and the Tenant content header. It then blocks until the reply
 * arrives. Failures, including failed token retrieval, come back as the exception message instead
 * of being thrown. No TLS protocol is set here, so requests use whatever ServicePointManager
 * setting is already in force in the process.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications
{
    public class UsuarioCommunication : IApiUsuarioRepository
    {
        private readonly ITokenService _iTokenService;
        private readonly string _urlCadastrarUsuario;
        private readonly string _urlExcluirUsuario;

        public UsuarioCommunication(ITokenService iTokenService, IConfigBuilder configBuilder)
        {
            _iTokenService = iTokenService;
           _urlCadastrarUsuario = configBuilder.GetByName("UrlApiEContador") + configBuilder.GetByName("EndPointApiUsuarioCadastrarOuAtualizar");
           // The URLs are fixed at construction from the base URL plus the endpoint settings, so a
           // configuration change only takes effect in a new instance.
           _urlExcluirUsuario = configBuilder.GetByName("UrlApiEContador") + configBuilder.GetByName("EndPointApiUsuarioExcluir");
        }

        public string AddApiUsuario(string codigoCrm, string cnpj, ApiUsuarioRequest objUsuario)
        {
            ApiUsuario objRetorno = null;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Token retrieval sits inside the try, so a failing tenant request is returned
                    // as text.
                    var tokenServices = _iTokenService.GetToken(codigoCrm, cnpj);
                    var tokenContas = tokenServices.tokenContas;
                    var tokenTenant = tokenServices.tokenTennatCliente;

                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenContas);
                    var content = new StringContent(JsonConvert.SerializeObject(objUsuario), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", tokenTenant);

                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(_urlCadastrarUsuario, UriKind.Absolute)) { Content = content };
                    var responseMessage = httpClient.SendAsync(httpRequestMessage).Result.Content.ReadAsStringAsync().Result;
                    // The reply is parsed as ApiUsuario whatever the status code. Its Mensagem is
                    // both the return value and the input to Clear.
                    objRetorno = JsonConvert.DeserializeObject<ApiUsuario>(responseMessage);
                    return objRetorno?.Mensagem;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // Resets the cached accounts token only when Mensagem contains the invalid-tenant
                // text. After an exception the value is null, so nothing is reset.
                _iTokenService.Clear(objRetorno?.Mensagem);
            }
        }

        public string RemoveApiUsuario(string codigoCrm, string cnpj, ApiUsuarioRequest objUsuario)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var tokenServices = _iTokenService.GetToken(codigoCrm, cnpj);
                    var tokenContas = tokenServices.tokenContas;
                    var tokenTenant = tokenServices.tokenTennatCliente;

                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenContas);
                    var content = new StringContent(JsonConvert.SerializeObject(objUsuario), Encoding.UTF8);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    content.Headers.Add("Tenant", tokenTenant);
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(_urlExcluirUsuario, UriKind.Absolute)) { Content = content };
                    // Returns the raw body unparsed. There is no Clear call, so an invalid-tenant
                    // reply here leaves the cached token in place.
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
