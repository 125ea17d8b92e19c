/*
 * Login session contract: login and logout take JWT options, the sensitive login info can be
 * stored and read back, and LogoutIfTokenIsInvalidOrExpired reports its outcome as a bool.
 */
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Domain.Contracts.Model;

using System.Threading.Tasks;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{

    public interface ILoginRepository
    {
        Task<LoginSensitiveInfoModel> LoginAsync(JwtTokenOptions options);
        Task LogoutAsync(JwtTokenOptions options);
        Task AddOrUpdateAsync(LoginSensitiveInfoModel entity);
        Task<LoginSensitiveInfoModel> GetAsync();
        Task<bool> LogoutIfTokenIsInvalidOrExpired(JwtTokenOptions options);
    }
}
