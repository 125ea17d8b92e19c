/*
 * Login input: an already encrypted authorization code plus the JWT token options to use.
 */
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class LoginModel
    {
        public string EncryptedAuthorizationCode { get; set; }

        public JwtTokenOptions JwtTokenOptions { get; set; }
    }
}
