/*
 * Get and set contract for a refresh token value stored per login.
 */
namespace Telvorix.AnalirLight.Contracts.Security
{
    public interface IRefreshTokenCacheService
    {
        string Get(string login);
        void Set(string login, string value);
    }
}
