using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Contracts.Security;

namespace Telvorix.AnalirLight.Security
{
    /// <summary>
    /// The login of the signed-in user, kept in the protected local cache.
    /// </summary>
    public class LoginCacheService : ILoginCacheService
    {
        private const string Key = "Login";
        private readonly IProvideCacheRepository _cache;

        public LoginCacheService(IProvideCacheRepository cache)
        {
            _cache = cache;
        }

        public string Get() => _cache.Get(Key);

        public void Set(string value) => _cache.Set(Key, value);
    }

    /// <summary>
    /// The refresh token of each login, kept in the protected local cache.
    /// </summary>
    public class RefreshTokenCacheService : IRefreshTokenCacheService
    {
        private const string Key = "RefreshToken";
        private readonly IProvideCacheRepository _cache;

        public RefreshTokenCacheService(IProvideCacheRepository cache)
        {
            _cache = cache;
        }

        public string Get(string login) => _cache.Get(_cache.CreateKeyForLogin(login, Key));

        public void Set(string login, string value) => _cache.Set(_cache.CreateKeyForLogin(login, Key), value);
    }
}
