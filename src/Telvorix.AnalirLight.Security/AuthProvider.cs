/*
 * Runs an OAuth authorization-code sign-in. GetAuthUriAsync builds the authorize URL with a fresh
 * random state and keeps that state. IsAuthorisedUserAsync parses the redirect, checks its code
 * and state, exchanges the code through ITokenProvider, then saves the login with the refresh
 * token. IsAuthorisedUserWithRefreshTokenAsync resumes a stored session instead. GetAuthUriAsync
 * must run before each IsAuthorisedUserAsync call, since the state can be used only once.
 */
using System;
using System.Threading.Tasks;
using IdentityModel;
using IdentityModel.Client;
using Telvorix.AnalirLight.Contracts.Security;

namespace Telvorix.AnalirLight.Security
{
    /// <summary>
    /// The sign-in steps of the login page: the authorize address it opens, the code its redirect brings,
    /// and the session kept from an earlier sign-in.
    /// </summary>
    public class AuthProvider : IAuthProvider
    {
        /// <summary>
        /// The (null, null) pair that every failed check returns.
        /// </summary>
        private static readonly Tuple<string, string> NotAuthorised = Tuple.Create<string, string>(null, null);
        private readonly ITokenProvider _tokenProvider;
        private string _state;

        public AuthProvider(ITokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        public Task<string> GetAuthUriAsync()
        {
            // Each new URL replaces the kept state, so a redirect from an earlier URL then fails
            // the state check.
            _state = CryptoRandom.CreateUniqueId();
            return Task.FromResult(new RequestUrl(ClientApp.AuthorizeEndpoint).CreateAuthorizeUrl(
                clientId: ClientApp.CLIENT_ID,
                responseType: "code",
                scope: ClientApp.SCOPE,
                redirectUri: ClientApp.REDIRECT_URI,
                state: _state));
        }

        /// <returns>(refresh token, access token), both null when the redirect brings no usable code</returns>
        public async Task<Tuple<string, string>> IsAuthorisedUserAsync(string uri)
        {
            var authorizeResponse = new AuthorizeResponse(uri);
            var expectedState = _state;
            // The state is cleared before any check, so it serves a single redirect, even one that
            // fails.
            _state = null;
            if (authorizeResponse.IsError || string.IsNullOrEmpty(authorizeResponse.Code))
                return NotAuthorised;
            // Rejects the redirect when no URL was built first, or when its state differs from the
            // one that was sent.
            if (string.IsNullOrEmpty(expectedState) || authorizeResponse.State != expectedState)
                return NotAuthorised;

            var tokens = await _tokenProvider.ExchangeCodeForRefreshAndAccessTokensAsync(authorizeResponse);
            if (tokens.IsError)
                return NotAuthorised;

            // The login is read from the access token and stored together with the refresh token.
            _tokenProvider.SaveLogin(_tokenProvider.ExtractUserLoginFromIdentityToken(tokens.AccessToken), tokens.RefreshToken);
            return Tuple.Create(tokens.RefreshToken, tokens.AccessToken);
        }

        public async Task<Tuple<string, string>> IsAuthorisedUserWithRefreshTokenAsync()
        {
            var refreshToken = await _tokenProvider.GetRefreshTokenAsync();
            if (string.IsNullOrEmpty(refreshToken))
                return NotAuthorised;

            var tokens = await _tokenProvider.ExchangeRefreshTokenForAccessTokenAsync();
            if (tokens == null || tokens.IsError)
                return NotAuthorised;

            // If the refresh response carries no new refresh token, the stored one is kept.
            return Tuple.Create(tokens.RefreshToken ?? refreshToken, tokens.AccessToken);
        }

        public void CheckCreationUserInfo(string refreshToken, string accessToken)
        {
            if (!string.IsNullOrEmpty(refreshToken) && !string.IsNullOrEmpty(accessToken))
                _tokenProvider.SaveLogin(_tokenProvider.ExtractUserLoginFromIdentityToken(accessToken), refreshToken);
        }

        public void DeleteUserInfo()
        {
            // Blocks the caller until the asynchronous cleanup finishes.
            _tokenProvider.CleanLoginAsync().Wait();
        }
    }
}
