/*
 * Obtains a tenant token from the eContador API. It posts the CRM code, CNPJ, system and version
 * as JSON, with the accounts token as Bearer, and returns the Token field of the reply. Exceptions
 * are not caught here, so they reach the caller.
 */
using Newtonsoft.Json;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications
{
    public class TenantTokenCommunication : IApiTenantRepository
    {
        public string GetTenantToken(ApiTenantRequest token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("Parâmetros Tenant Token nulos.");
            }

            using (var httpClient = new HttpClient())
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.TokenBearerContas);
                var content = new StringContent(JsonConvert.SerializeObject(
                    new
                    {
                        codigoCrm = token.Crm,
                        cnpj = token.Cnpj,
                        sistema = token.Sistema,
                        versao = token.Versao
                    }), Encoding.UTF8);

                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(token.Url, UriKind.Absolute)) { Content = content };
                // Blocks on both the send and the read. The body is parsed whatever the status
                // code, and a body that deserializes to null throws a NullReferenceException when
                // Token is read.
                var responseMessage = httpClient.SendAsync(httpRequestMessage).Result.Content.ReadAsStringAsync().Result;

                return JsonConvert.DeserializeObject<ApiTenantResponse>(responseMessage).Token;
            }
        }

        public string ReturnTenant(string url, string codigoCrm, string cpfCnpj, string tokenContas)
        {
            // Fills the request with fixed literal values besides the caller's URL, CRM code,
            // CPF/CNPJ and accounts token. TokenService calls this on every GetToken.
            var tenant = new ApiTenantRequest(codigoCrm, cpfCnpj, "belvevik", "1.1.5.0", "application/json", url, tokenContas);
            return GetTenantToken(tenant);
        }
    }
}
