/*
 * POST logs the user out through the login service, passing the configured token options.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Login;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class LogoutController : ApiController
    {
        private readonly ILoginAppService _loginAppService;

        public LogoutController(ILoginAppService loginAppService)
        {
            _loginAppService = loginAppService ?? throw new NullReferenceException(nameof(loginAppService));
        }

        [HttpPost]
        public async Task Post()
        {
            // RedirectUri is assigned on the options object taken from AppConfig before that
            // object is handed to Logout, so Logout sees the configured redirect address.
            AppConfig.Instance.JwtTokenOptions.RedirectUri = AppConfig.Instance.AuthRedirectAddress;

            await _loginAppService
                .Logout(new LogoutVM
                {
                    JwtTokenOptions = AppConfig.Instance.JwtTokenOptions
                }).ConfigureAwait(false);
        }
    }
}
