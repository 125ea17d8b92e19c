/*
 * Adds a bearer token to each outgoing request and retries with a new token when the server
 * answers 401 or 400. The token lives in a static field shared by all instances, so one refresh
 * serves every client. A new token comes from exchanging the refresh token through ITokenProvider.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Telvorix.AnalirLight.Contracts.Infra;
using Telvorix.AnalirLight.Contracts.Security;

namespace Telvorix.AnalirLight.Messaging
{
    class RefreshAccessTokenRetryHandler : DelegatingHandler
    {
        /// <summary>
        /// Static, so every handler and every HttpServiceClient reads and clears the same token.
        /// </summary>
        private static string AuthToken = String.Empty;
        private readonly ITokenProvider _tokenProvider;
        private readonly IAuthProvider _authProvider;
        private readonly ILogger _logger;
        private const int MaxRetryCount = 3;

        public RefreshAccessTokenRetryHandler(HttpMessageHandler handler, IAuthProvider authProvider, ITokenProvider tokenProvider, ILogger logger)
            : base(handler)
        {
            _authProvider = authProvider;
            _tokenProvider = tokenProvider;
            _logger =logger;
        }


        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            //Unauthorized == 401
            HttpResponseMessage response = null;
            // Makes at most three attempts. After the third 401 or 400, that last response is
            // returned to the caller.
            for(int i = 0; i < MaxRetryCount; i++)
            {
                // Fetches a token only when none is cached, on the first call or after a failed
                // attempt cleared it.
                if (string.IsNullOrWhiteSpace(AuthToken))
                    AuthToken = await GetAuthenticationTokenAsync().ConfigureAwait(false);
                
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthToken);
                response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                // Any status other than 401 and 400, including other errors, ends the loop and is
                // returned as-is.
                if (response.StatusCode != HttpStatusCode.Unauthorized  && (int) response.StatusCode != 400)
                    break;

                // Clearing the token makes the next attempt exchange the refresh token again.
                AuthToken = String.Empty;
            }

            return response;
        }

        public void ClearAuthToken()
        {
            AuthToken = String.Empty;
        }

        /// <summary>
        /// Throws UnauthorizedAccessException when no refresh token exists, or when the exchange
        /// returns null or an error. These exceptions are not caught by the retry loop and reach
        /// the caller.
        /// </summary>
        private async Task<string> GetAuthenticationTokenAsync()
        {
            var _refreshToken = await _tokenProvider.GetRefreshTokenAsync();
            if (String.IsNullOrWhiteSpace(_refreshToken))
                throw new UnauthorizedAccessException("User not authorized");

            var _tokenResponse =
                await _tokenProvider.ExchangeRefreshTokenForAccessTokenAsync().ConfigureAwait(false);

            if (_tokenResponse == null || _tokenResponse.IsError )
                throw new UnauthorizedAccessException("Refresh token expired. Please login again");

            return _tokenResponse.AccessToken;
        }
    }
}
