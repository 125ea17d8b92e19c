/*
 * Logout input carrying only the JWT token options.
 */
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class LogoutModel
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }
    }
}
