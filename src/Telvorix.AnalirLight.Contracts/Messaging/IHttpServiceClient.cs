/*
 * Generic HTTP client contract tied to an initializer that supplies the base address; it offers
 * request-with-response, request-only and response-only calls, creation of a configured
 * HttpClient, clearing the auth token and reading a response string.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Telvorix.AnalirLight.Contracts.Messaging
{
    /// <summary>
    /// The in modifier lets a client for a base initializer type be used where a more derived one
    /// is expected.
    /// </summary>
    public interface IHttpServiceClient<in TInit>
        where TInit : IHttpClientInitializer
    {
        Task<TResponse> InvokeAsync<TRequest, TResponse>(string path, HttpMethod method, TRequest request);
        Task InvokeAsync<TRequest>(string path, HttpMethod method, TRequest request);
        Task<TResponse> InvokeAsync<TResponse>(string path, HttpMethod method);

        Task<HttpClient> CreateAsync(TInit initializer);
        void ClearAuthToken();

        string GetResponse();
    }
}
