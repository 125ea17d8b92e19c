/*
 * Fetches a shared access signature URI from an administration web endpoint. A bearer token is
 * obtained from the JWT manager first, and a GET to the endpoint's sastoken path is then sent
 * through the retry helper. The successful response body is read as a JSON string holding the URI.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Infra.Http;
using Telvorix.Core.Infra.Http.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    public class SasTokenRepository : ISasTokenRepository
    {
        private readonly IJwtTokenManager _jwtTokenManager;
        private readonly IAppHttpClient _appHttpClient;

        public SasTokenRepository(IJwtTokenManager jwtTokenManager, IAppHttpClient appHttpClient)
        {
            _jwtTokenManager = jwtTokenManager
                ?? throw new ArgumentNullException(nameof(jwtTokenManager));

            _appHttpClient = appHttpClient
                ?? throw new ArgumentNullException(nameof(appHttpClient));
        }

        public async Task<Uri> GetSasToken(SasTokenModel parametros)
        {
            string accessToken = await _jwtTokenManager
                .GetToken(parametros.JwtTokenOptions)
                .ConfigureAwait(false);

            var endpoint = new Uri(string.Format("{0}/sastoken", parametros.WebAdmEndpoint));

            HttpResponseMessage httpResponseMessage = HttpRetryHelper.Execute(() =>
            {
                // A new request message is built inside the delegate each time it runs, since an
                // HttpRequestMessage cannot be sent more than once.
                using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, endpoint))
                {
                    httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    return _appHttpClient.Instance.SendAsync(httpRequestMessage, parametros.CancellationToken).GetAwaiter().GetResult();
                }
            });

            // A non-success status still present after the retry helper returns throws here
            // instead of being parsed.
            httpResponseMessage.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<Uri>(httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }
    }
}
