/*
 * Contract for sending an email message and reporting the outcome as a SimpleResult.
 */
using System.Threading.Tasks;
using Telvorix.Core.Domain.Models;

namespace Telvorix.Core.Domain.Interfaces.Email
{
    public interface IEmail
    {
        Task<SimpleResult> Send(EmailMessage message);
    }
}
