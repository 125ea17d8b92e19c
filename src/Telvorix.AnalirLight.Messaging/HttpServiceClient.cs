/*
 * Sends JSON, multipart and query-string requests to the service at the initializer's base address
 * and returns the response body as a string. Each call builds a new HttpClient whose handler chain
 * starts with RefreshAccessTokenRetryHandler, which attaches and renews the bearer token.
 * InvokeInternalAsync picks the HTTP verb, maps 401 and other failure statuses to exceptions, and
 * stores the body in ResponseContent. The typed overloads deserialize that body with
 * Newtonsoft.Json.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IdentityModel.Client;
using Newtonsoft.Json;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Security;
using Telvorix.AnalirLight.Contracts.Messaging;

namespace Telvorix.AnalirLight.Messaging
{
    public class HttpServiceClient<T> : IHttpServiceClient<T> where T : IHttpClientInitializer
    {
        private readonly IConfigurationLocator _configurationLocator;
        private readonly T _httpClientInitializer;
        private readonly IAuthProvider _authProvider;
        private readonly ITokenProvider _tokenProvider;
        private readonly ILogger _logger;

        /// <summary>
        /// Holds the body of the last successful call on this instance. It is overwritten by every
        /// call.
        /// </summary>
        public string ResponseContent { get; private set; }

        public HttpServiceClient(IConfigurationLocator configurationLocator, T httpClientInitializer, IAuthProvider authProvider, ITokenProvider tokenProvider, ILogger logger)
        {
            _configurationLocator = configurationLocator;
            _httpClientInitializer = httpClientInitializer;
            _authProvider = authProvider;
            _tokenProvider = tokenProvider;
            _logger = logger;
        }

        public async Task InvokeAsync<TRequest>(string path, HttpMethod method, TRequest request)
        {

           await InvokeInternalAsync(path, method, request);

        }

        /// <summary>
        /// An empty body deserializes to null for reference types.
        /// </summary>
        public async Task<TResponse> InvokeAsync<TRequest, TResponse>(string path, HttpMethod method, TRequest request)
        {
           return JsonConvert.DeserializeObject<TResponse>(await InvokeInternalAsync(path, method, request)) ;
        }

        public async Task<TResponse> InvokeAsync<TResponse>(string path, HttpMethod method)
        {

            // For a reference-type TResponse the default is null, so a GET sends no query string.
            var response = await InvokeInternalAsync(path, method, default(TResponse)).ConfigureAwait(false);

            return JsonConvert.DeserializeObject<TResponse>(response);

        }


        /// <summary>
        /// Virtual, so a subclass can supply its own client. The timeout is 7200 seconds, which is
        /// two hours.
        /// </summary>
        public virtual async Task<HttpClient> CreateAsync(T httpClientInitializer)
        {

            var client = new HttpClient(new RefreshAccessTokenRetryHandler(new HttpClientHandler(), _authProvider, _tokenProvider, _logger))
            {
                Timeout = TimeSpan.FromSeconds(7200),
                BaseAddress = new Uri(httpClientInitializer.BaseAddress)

            };
            return client;
        }

        /// <summary>
        /// The client is disposed after every call, so no connection setup is shared between calls.
        /// </summary>
        protected virtual async Task<string> InvokeInternalAsync<TRequest>(string path, HttpMethod method, TRequest request)
        {
            HttpResponseMessage response = null;


            using (var client = await CreateAsync(_httpClientInitializer))
            {
                string query = null;
                if (method == HttpMethod.Post)
                {
                    // Content already built, for example by ToMultiPartFormDataContent, is posted
                    // unchanged. Any other request object is serialized to JSON by
                    // PostAsJsonAsync.
                    if (request is MultipartFormDataContent)
                    {
                        response = await client.PostAsync(path, request as HttpContent).ConfigureAwait(false);
                    }
                    else
                    {
                        response = await client.PostAsJsonAsync(path, request).ConfigureAwait(false);
                    }
                }
                else if (method.Method == "PATCH")
                {
                    var patchContent = new HttpRequestMessage(method, path);
                    patchContent.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                    response = await client.SendAsync(patchContent, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                }
                else if (method == HttpMethod.Delete)
                {
                    if (request != null)
                    {
                        query = GetQueryString(request);
                    }
                    // The "?" is always appended, so a null request turns "itens/5" into
                    // "itens/5?".
                    var deleteContent = new HttpRequestMessage(HttpMethod.Delete, path + "?" + query);
                    response = await client.SendAsync(deleteContent).ConfigureAwait(false);
                }
                else if (method == HttpMethod.Get)
                {
                    var getUrl = path;
                    if (request != null)
                    {
                        query = GetQueryString(request);
                        getUrl = getUrl + "?" + query;
                    }


                    response = await client.GetAsync(getUrl, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                }

                // By this point the retry handler has already tried up to three tokens, so a 401
                // here ends in an exception.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedAccessException("Token expired. Re-login");

                if (!response.IsSuccessStatusCode)
                {
                    // Throws HttpRequestException for any other non-success status, so no body is
                    // read.
                    response.EnsureSuccessStatusCode();
                }

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                ResponseContent = content;
                return ResponseContent;
            }
        }

        public string GetResponse()
        {
            return ResponseContent;
        }

        /// <summary>
        /// AuthToken is static in the handler, so clearing it through a new instance forces a fresh
        /// token for every client in the process.
        /// </summary>
        public void ClearAuthToken()
        {
            var obj = new RefreshAccessTokenRetryHandler(new HttpClientHandler(), _authProvider, _tokenProvider, _logger);
            obj.ClearAuthToken();
        }

        /// <summary>
        /// Takes public properties with non-null values and builds name=value pairs with
        /// URL-encoded values joined by "&amp;". For example {Id=5, Nome=null, Busca="a b"} gives
        /// "Id=5&amp;Busca=a+b". Property names are not encoded.
        /// </summary>
        private static string GetQueryString(object obj)
        {
            var properties = from p in obj.GetType().GetProperties()
                let value = p.GetValue(obj, null)
                where value != null
                select p.Name + "=" + HttpUtility.UrlEncode(p.GetValue(obj, null).ToString());

            return String.Join("&", properties.ToArray());
        }

    }
}
