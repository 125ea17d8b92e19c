/*
 * Supplies the base address an HTTP client is built against.
 */
namespace Telvorix.AnalirLight.Contracts.Messaging
{
    public interface IHttpClientInitializer
    {
        string BaseAddress { get; }
    }
}
