/*
 * Login contract in which Login and GetLoginInfo both return LoginInfoVM, Logout returns nothing,
 * and GetParameters takes one LoginParametersVM and returns another.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.Application.Interfaces.Login
{
    public interface ILoginAppService
    {
        Task<LoginInfoVM> Login(LoginVM vm);
        Task Logout(LogoutVM vm);
        Task<LoginInfoVM> GetLoginInfo(LoginInfoAppServiceVM vm);
        Task<LoginParametersVM> GetParameters(LoginParametersVM plainLoginParametersVM);
    }
}
