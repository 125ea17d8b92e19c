/*
 * Sends view models as JSON in a POST to a configured endpoint and wraps the HTTP status and raw
 * body in a SenderResult. Upload and Download both reject null options, serialize their payload
 * with Json.NET and pass it to InternalSendAsync; only Upload adds an api-version header with
 * value 2.0. InternalSendAsync gets a bearer token when a token manager is set, builds the
 * request, sends it through one shared HttpClient and reads the body. SenderOptions carries the
 * endpoint URI and the optional token settings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Helper.ViewModel;

namespace Telvorix.Integra.Helper
{
    public static class Sender
    {
        /// <summary>
        /// A single client is reused across every call, so per-call headers are set on each request
        /// message and never on the client's defaults.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public static Task<SenderResult<IEnumerable<PostItemResultVM>>> Upload(SenderOptions options, PostUploadVM post)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            return InternalSendAsync(options, JsonConvert.SerializeObject(post), new Dictionary<string, string>()
            {
                { "api-version", "2.0" }
            });
        }

        public static Task<SenderResult<IEnumerable<PostItemResultVM>>> Download(SenderOptions options, PostVM post)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            return InternalSendAsync(options, JsonConvert.SerializeObject(post), null);
        }

        private static async Task<SenderResult<IEnumerable<PostItemResultVM>>> InternalSendAsync(SenderOptions options, string json, Dictionary<string, string> headers)
        {
            // The token task is awaited synchronously before the request is built. With no token
            // manager, as with the URI-only constructor, the value stays null and no Authorization
            // header is sent.
            string bearerToken = options.JwtTokenManager?.GetToken(options.JwtTokenOptions).GetAwaiter().GetResult();
            using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(options.Uri)) { Content = content })
                {
                    if (bearerToken != null)
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                    }
                    // Download passes null here, so only Upload's requests carry extra headers.
                    if (headers != null)
                    {
                        foreach (var header in headers)
                        {
                            request.Headers.Add(header.Key, header.Value);
                        }
                    }

                    // Non-success statuses are not thrown as errors; they come back inside the
                    // result for the caller to inspect.
                    using (HttpResponseMessage responseMessage = await _httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        // If reading the body fails, the empty string is kept and the status code
                        // is still returned.
                        string resultContente = string.Empty;
                        try
                        {
                            resultContente = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                        }
                        catch { }                        

                        return new SenderResult<IEnumerable<PostItemResultVM>>(responseMessage.StatusCode, resultContente); 
                    }
                }
            }
        }
    }

    public class SenderOptions
    {
        /// <summary>
        /// No check is made here, so a null or malformed URI surfaces only when InternalSendAsync
        /// constructs a Uri from it.
        /// </summary>
        public SenderOptions(string uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// All three arguments are required, so options built this way always request a token
        /// before sending.
        /// </summary>
        public SenderOptions(string uri, JwtTokenOptions jwtTokenOptions, IJwtTokenManager jwtTokenManager)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }            

            Uri = uri;
            JwtTokenOptions = jwtTokenOptions ?? throw new ArgumentNullException(nameof(jwtTokenOptions));
            JwtTokenManager = jwtTokenManager ?? throw new ArgumentNullException(nameof(jwtTokenManager));
        }

        public string Uri { get; }
        public JwtTokenOptions JwtTokenOptions { get; }
        public IJwtTokenManager JwtTokenManager { get; }
    }
}
