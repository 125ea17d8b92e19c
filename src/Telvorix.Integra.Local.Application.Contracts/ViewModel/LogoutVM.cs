/*
 * Logout request whose only content is the JWT token options.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    using Telvorix.Core.Domain.Models;

    public class LogoutVM
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }
    }
}
