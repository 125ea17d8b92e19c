/*
 * Login endpoints. GET asks the login service for current login information, and POST performs a
 * login; both calls carry the token options held in AppConfig.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Login;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class LoginController : ApiController
    {
        private readonly ILoginAppService _loginAppService;

        public LoginController(ILoginAppService loginAppService)
        {
            _loginAppService = loginAppService ?? throw new NullReferenceException(nameof(loginAppService));
        }

        [HttpGet]
        public async Task<LoginInfoVM> Get()
        {
            // NumeroCol and the token options come from configuration, not from the request.
            return await _loginAppService
                .GetLoginInfo(new LoginInfoAppServiceVM
                {
                    NumeroCol = AppConfig.Instance.BelvevikNumeroCol,
                    JwtTokenOptions = AppConfig.Instance.JwtTokenOptions
                }).ConfigureAwait(false);
        }

        [HttpPost]
        public async Task<LoginInfoVM> Post([FromBody]LoginVM vm)
        {
            // A missing or unbindable body throws here, and the exception reaches
            // ApiExceptionHandler to be logged.
            if (vm is null)
                throw new ArgumentNullException(nameof(vm));

            // Any token options sent in the body are replaced with the configured ones before the
            // call.
            vm.JwtTokenOptions = AppConfig.Instance.JwtTokenOptions;
            return await _loginAppService.Login(vm).ConfigureAwait(false);
        }
    }
}
