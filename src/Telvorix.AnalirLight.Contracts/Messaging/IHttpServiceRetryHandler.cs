/*
 * Contract for sending an HTTP request under a cancellation token and returning the response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Telvorix.AnalirLight.Contracts.Messaging
{
    public interface IHttpServiceRetryHandler
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
