/*
 * Token lifecycle contract built on IdentityModel types: it exchanges an authorization code for
 * tokens, trades a refresh token for an access token, verifies and revokes refresh tokens, stores
 * and clears the login, reads user info, extracts login, licence and other claims from an identity
 * token, and builds a delegating handler for authenticated HTTP calls.
 */
using IdentityModel.Client;
using System.Threading.Tasks;

namespace Telvorix.AnalirLight.Contracts.Security
{
    public interface ITokenProvider
    {
        /// <summary>
        /// The access token is optional and defaults to null.
        /// </summary>
        Task<System.Net.Http.DelegatingHandler> GetRefreshTokenHandlerAsync(string accessToken = null);
        
        Task CleanLoginAsync();
        
        void SaveLogin(string login, string refreshToken);

        Task<string> GetRefreshTokenAsync();

        Task<string> GetLoginAsync();

        /// <summary>
        /// Takes the authorize response and returns the token response for both refresh and access
        /// tokens.
        /// </summary>
        Task<TokenResponse> ExchangeCodeForRefreshAndAccessTokensAsync(AuthorizeResponse authorizeResponse);

        Task<UserInfoResponse> GetUserInfoAsync(TokenResponse tokenResponse);

        Task RevocateRefreshTokenAsync();

        Task<TokenResponse> ExchangeRefreshTokenForAccessTokenAsync();

        Task<bool> VerifyRefreshTokenAsync();

        string ExtractUserLoginFromIdentityToken(string token);

        string ExtractUserLicenceFromIdentityToken(string token);

        string ExtractUserProempFromIdentityToken(string token);
        
        void SuppressCookiePersistence();

    }
}
