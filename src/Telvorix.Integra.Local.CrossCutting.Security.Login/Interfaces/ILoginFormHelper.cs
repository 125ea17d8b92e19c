/*
 * Contract for reading the current login, running an interactive login and logging out against an
 * API host.
 */
using System;
using System.Threading.Tasks;

namespace Telvorix.Integra.Local.CrossCutting.Security.Login.Interfaces
{
    public interface ILoginFormHelper
    {
        Task<LoginInfo> GetInfoAsync(Uri integraApiHostUrl);

        Task<LoginInfo> LoginAsync(Uri integraApiHostUrl);

        Task LogoutAsync(Uri integraApiHostUrl);
    }
}
