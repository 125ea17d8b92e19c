/*
 * Pairs a NumeroCol value with JWT token options for an application-service login info request.
 */
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class LoginInfoAppServiceVM
    {
        public string NumeroCol { get; set; }
        public JwtTokenOptions JwtTokenOptions { get; set; }
    }
}
