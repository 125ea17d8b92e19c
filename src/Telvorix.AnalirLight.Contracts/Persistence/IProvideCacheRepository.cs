/*
 * String key-value cache contract with typed reads and per-login key building.
 */
namespace Telvorix.AnalirLight.Contracts.Persistence
{
    public interface IProvideCacheRepository
    {
        string CreateKeyForLogin(string login, string key);
        void Set(string key, string value);
        string Get(string key);
        T Get<T>(string key);
    }
}
