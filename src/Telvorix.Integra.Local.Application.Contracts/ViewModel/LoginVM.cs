/*
 * Login request carrying an authorization code in encrypted string form, plus the JWT token
 * options to use.
 */
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class LoginVM
    {
        public string EncryptedAuthorizationCode { get; set; }
        public JwtTokenOptions JwtTokenOptions { get; set; }
    }
}
