/*
 * Command input pairing a NumeroCol value with the JWT token options.
 */
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class LoginInfoCommandModel
    {
        public string NumeroCol { get; set; }

        public JwtTokenOptions JwtTokenOptions { get; set; }
    }
}
