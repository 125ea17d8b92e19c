/*
 * Returns login parameters built from the configured token address and redirect address.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Login;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class LoginParametersController : ApiController
    {
        private readonly ILoginAppService _loginAppService;

        public LoginParametersController(ILoginAppService loginAppService)
        {
            _loginAppService = loginAppService ?? throw new NullReferenceException(nameof(loginAppService));
        }

        [HttpGet]
        public async Task<LoginParametersVM> Get()
        {
            // LoginHost is the part of AuthTokenAddress before the first culture-invariant match
            // of "connect"; for example "X/connect/token" gives "X/". If "connect" is absent,
            // IndexOf returns -1 and Substring throws.
            var loginHost =  AppConfig.Instance.AuthTokenAddress.Substring(0, AppConfig.Instance.AuthTokenAddress.IndexOf("connect", StringComparison.InvariantCulture));

            // The redirect address is passed straight from configuration.
            return await _loginAppService
                .GetParameters(new LoginParametersVM
                {
                   LoginHost = loginHost,
                   LoginRedirect = AppConfig.Instance.AuthRedirectAddress
                }).ConfigureAwait(false);
        }
    }
}
