/*
 * Settings for requesting a JWT token: address, client credentials, scope and grant type, plus the
 * refresh token, authorization code and redirect URI.
 */
namespace Telvorix.Core.Domain.Models
{
    public class JwtTokenOptions
    {
        public string Address { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string Scope { get; set; }

        public JwtTokenGrantType GrantType { get; set; }

        public string RefreshToken { get; set; }

        public string AuthorizationCode { get; set; }

        public string RedirectUri { get; set; }
    }
}
