/*
 * Signs the user in and keeps the session alive against the OpenID Connect server at the addresses
 * ClientApp reads from settings. A code from the sign-in page is traded for tokens. SaveLogin then
 * stores the login, and the refresh token under that login, in the two caches. Later calls read
 * that pair back to get new access tokens, check the session or revoke it. HTTP clients that call
 * the APIs get a RefreshTokenHandler, which attaches the Bearer token and retries once after a
 * 401. Claims are read by decoding the identity token's middle part as JSON.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Newtonsoft.Json.Linq;
using Telvorix.AnalirLight.Contracts.Security;

namespace Telvorix.AnalirLight.Security
{
    /// <summary>
    /// Talks OpenID Connect to the sign-in server (code and refresh-token exchange, revocation, user info)
    /// and keeps the login and its refresh token in the protected local cache.
    /// </summary>
    public class TokenProvider : ITokenProvider
    {
        private const string ClaimLogin = "login";
        private const string ClaimLicence = "numerocol";
        private const string ClaimProemp = "proemp";
        /// <summary>
        /// One HttpClient is shared by every TokenProvider for all calls to the sign-in server; API
        /// calls made through RefreshTokenHandler use their own HttpClientHandler instead.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly ILoginCacheService _loginCache;
        private readonly IRefreshTokenCacheService _refreshTokenCache;

        public TokenProvider(ILoginCacheService loginCache, IRefreshTokenCacheService refreshTokenCache)
        {
            _loginCache = loginCache;
            _refreshTokenCache = refreshTokenCache;
        }

        public async Task<DelegatingHandler> GetRefreshTokenHandlerAsync(string accessToken = null)
        {
            // A given access token is used as it is. Otherwise one is fetched with the stored
            // refresh token, and when none is stored the handler starts with a null token.
            return new RefreshTokenHandler(this, accessToken ?? (await ExchangeRefreshTokenForAccessTokenAsync())?.AccessToken);
        }

        public Task CleanLoginAsync()
        {
            // The refresh token is cleared before the login because it is stored under the login;
            // clearing the login first would leave no key to find it by.
            var login = _loginCache.Get();
            if (!string.IsNullOrEmpty(login))
                _refreshTokenCache.Set(login, null);
            _loginCache.Set(null);
            return Task.CompletedTask;
        }

        public void SaveLogin(string login, string refreshToken)
        {
            _loginCache.Set(login);
            // The login becomes the current one and its refresh token is stored under it, since
            // GetRefreshTokenAsync finds the token only through the current login.
            _refreshTokenCache.Set(login, refreshToken);
        }

        public async Task<string> GetRefreshTokenAsync()
        {
            var login = await GetLoginAsync();
            // With no current login the refresh-token cache is not asked and null is returned.
            return string.IsNullOrEmpty(login) ? null : _refreshTokenCache.Get(login);
        }

        public Task<string> GetLoginAsync()
        {
            return Task.FromResult(_loginCache.Get());
        }

        public Task<TokenResponse> ExchangeCodeForRefreshAndAccessTokensAsync(AuthorizeResponse authorizeResponse)
        {
            return Client.RequestAuthorizationCodeTokenAsync(new AuthorizationCodeTokenRequest
            {
                Address = ClientApp.TokenEndpoint,
                ClientId = ClientApp.CLIENT_ID,
                Code = authorizeResponse.Code,
                RedirectUri = ClientApp.REDIRECT_URI
            });
        }

        public Task<UserInfoResponse> GetUserInfoAsync(TokenResponse tokenResponse)
        {
            return Client.GetUserInfoAsync(new UserInfoRequest { Address = ClientApp.UserInfoEndpoint, Token = tokenResponse.AccessToken });
        }

        public async Task RevocateRefreshTokenAsync()
        {
            var refreshToken = await GetRefreshTokenAsync();
            // With nothing stored there is nothing to revoke and no request is sent. The cached
            // token is not cleared here; CleanLoginAsync does that.
            if (string.IsNullOrEmpty(refreshToken))
                return;
            await Client.RevokeTokenAsync(new TokenRevocationRequest
            {
                Address = ClientApp.RevocationEndpoint,
                ClientId = ClientApp.CLIENT_ID,
                Token = refreshToken,
                TokenTypeHint = "refresh_token"
            });
        }

        /// <returns>null when no refresh token is stored</returns>
        public async Task<TokenResponse> ExchangeRefreshTokenForAccessTokenAsync()
        {
            // The login is read before the exchange so that a rotated refresh token is saved under
            // the same login the old one came from.
            var login = await GetLoginAsync();
            var refreshToken = await GetRefreshTokenAsync();
            if (string.IsNullOrEmpty(refreshToken))
                return null;
            var response = await Client.RequestRefreshTokenAsync(new RefreshTokenRequest
            {
                Address = ClientApp.TokenEndpoint,
                ClientId = ClientApp.CLIENT_ID,
                RefreshToken = refreshToken
            });
            // When the server returns a new refresh token it replaces the stored one. A response
            // without one, or an error response, leaves the stored token as it was, and the
            // response goes back to the caller unchanged.
            if (!response.IsError && !string.IsNullOrEmpty(response.RefreshToken))
                SaveLogin(login, response.RefreshToken);
            return response;
        }

        public async Task<bool> VerifyRefreshTokenAsync()
        {
            var response = await ExchangeRefreshTokenForAccessTokenAsync();
            // False both when no refresh token is stored (null response) and when the server
            // rejects it; a successful check also stores any rotated refresh token.
            return response != null && !response.IsError;
        }

        public string ExtractUserLoginFromIdentityToken(string token) => ReadClaim(token, ClaimLogin);

        public string ExtractUserLicenceFromIdentityToken(string token) => ReadClaim(token, ClaimLicence);

        public string ExtractUserProempFromIdentityToken(string token) => ReadClaim(token, ClaimProemp);

        /// <summary>
        /// Keeps the embedded browser (WinINet) from writing the sign-in cookies to disk; there is no WinINet off Windows.
        /// </summary>
        public void SuppressCookiePersistence()
        {
            // Only Windows NT platforms have wininet.dll; elsewhere the call is skipped.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            var option = INTERNET_SUPPRESS_COOKIE_PERSIST;
            // IntPtr.Zero as the handle applies the option to the whole process rather than to one
            // WinINet handle; the buffer is a 4-byte int.
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SUPPRESS_BEHAVIOR, ref option, sizeof(int));
        }

        private const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
        private const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref int lpBuffer, int dwBufferLength);

        private static string ReadClaim(string jwt, string claim)
        {
            // The JWT payload is its second dot-separated part in base64url; swapping '-' and '_'
            // back to '+' and '/' gives standard base64. A token with no '.' throws
            // IndexOutOfRangeException.
            var payload = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Base64url drops the '=' padding that Convert.FromBase64String needs. A 10-character
            // payload gets (4 - 10 % 4) % 4 = 2 '=' to reach 12; a 12-character one gets (4 - 0) %
            // 4 = 0.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            // The payload is UTF-8 JSON. An absent claim gives null, and a claim that is not a
            // string comes back as JToken.ToString renders it.
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))[claim]?.ToString();
        }

        /// <summary>
        /// Sends the access token as Bearer and, on 401, once more with an access token from the refresh token.
        /// </summary>
        private class RefreshTokenHandler : DelegatingHandler
        {
            private readonly TokenProvider _tokenProvider;
            /// <summary>
            /// Replaced after each 401, so later requests through this handler start with the
            /// refreshed token.
            /// </summary>
            private string _accessToken;

            /// <summary>
            /// Its own HttpClientHandler is the inner handler, so requests go straight to the
            /// network and not through the shared Client.
            /// </summary>
            public RefreshTokenHandler(TokenProvider tokenProvider, string accessToken) : base(new HttpClientHandler())
            {
                _tokenProvider = tokenProvider;
                _accessToken = accessToken;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
                var response = await base.SendAsync(request, cancellationToken);
                // Any status other than 401 is returned as it is, error statuses included.
                if (response.StatusCode != HttpStatusCode.Unauthorized)
                    return response;
                // Refreshing also stores a rotated refresh token. With no stored refresh token, or
                // a failed exchange, the new access token is null and the retry goes out with an
                // empty Bearer value.
                _accessToken = (await _tokenProvider.ExchangeRefreshTokenForAccessTokenAsync())?.AccessToken;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
                // There is only one retry: a second 401 is returned to the caller, and the first
                // 401 response is not returned.
                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
