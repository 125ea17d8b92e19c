/*
 * Get and set contract for a single cached login string.
 */
namespace Telvorix.AnalirLight.Contracts.Security
{
    public interface ILoginCacheService
    {
        string Get();
        void Set(string value);
    }
}
