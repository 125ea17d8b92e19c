/*
 * Contract that exposes only the HttpClient instance AppHttpClient creates and owns.
 */
using System.Net.Http;

namespace Telvorix.Core.Infra.Http.Contracts
{
    public interface IAppHttpClient
    {
        HttpClient Instance { get; }
    }
}
