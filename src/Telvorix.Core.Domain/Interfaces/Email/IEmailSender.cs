/*
 * Contract for sending an email, with or without JWT token options, that returns a string result.
 */
using System.Threading.Tasks;
using Telvorix.Core.Domain.Models;

namespace Telvorix.Core.Domain.Interfaces.Email
{
    public interface IEmailSender
    {

        Task<string> Send(EmailMessage message, JwtTokenOptions jwtTokenOptions);

        Task<string> Send(EmailMessage message);

    }
}
