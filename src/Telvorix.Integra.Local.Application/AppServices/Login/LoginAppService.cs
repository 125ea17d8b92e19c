/*
 * Turns login-related view models into domain models, sends each one as a command on the bus and
 * maps the reply back to a view model. The maps come from the two profiles in Mapper, for example
 * LoginVM to LoginModel and LoginInfoModel to LoginInfoVM. Logout first checks through
 * LoginCheckCommand that a user is logged in for the given token options, and only then sends
 * LogoutCommand.
 */
using AutoMapper;
using Telvorix.Core.Domain.Messages;
using LogoutCommand = Telvorix.Integra.Local.Domain.Login.Command.LogoutCommand;
using LoginCommand = Telvorix.Integra.Local.Domain.Login.Command.LoginCommand;
using LoginCheckCommand = Telvorix.Integra.Local.Domain.Login.Command.LoginCheckCommand;
using LoginInfoCommand = Telvorix.Integra.Local.Domain.Login.Command.LoginInfoCommand;
using LoginParametersCommand = Telvorix.Integra.Local.Domain.Login.Command.LoginParametersCommand;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Login;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using System;
using System.Threading.Tasks;

namespace Telvorix.Integra.Local.Application.AppServices.Login
{
    public class LoginAppService : ILoginAppService
    {
        private readonly IBusHandler _busHandler;
        private readonly IMapper _mapper;

        public LoginAppService(IBusHandler busHandler, IMapper mapper)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <summary>
        /// The command's reply is mapped straight back; under AutoMapper's default settings a null
        /// reply maps to null.
        /// </summary>
        public async Task<LoginInfoVM> Login(LoginVM vm)
        {
            LoginModel loginModel = _mapper.Map<LoginModel>(vm);
            LoginInfoModel loginInfo = await _busHandler.SendCommand<LoginInfoModel, LoginCommand>(new LoginCommand(loginModel)).ConfigureAwait(false);
            return _mapper.Map<LoginInfoVM>(loginInfo);
        }

        /// <summary>
        /// The check runs first, so logging out with no logged user fails with
        /// InvalidOperationException and LogoutCommand is never sent. Only JwtTokenOptions is used
        /// for the check, while the whole vm is mapped to LogoutModel for the logout itself.
        /// </summary>
        public async Task Logout(LogoutVM vm)
        {
            if (vm is null)
                throw new ArgumentNullException(nameof(vm));

            LoginInfoModel loggedUser = await _busHandler.SendCommand<LoginInfoModel, LoginCheckCommand>(new LoginCheckCommand(vm.JwtTokenOptions)).ConfigureAwait(false);
            if (loggedUser is null)
                throw new InvalidOperationException("Nenhum usuário logado no sistema.");

            LogoutModel logoutModel = _mapper.Map<LogoutModel>(vm);
            await _busHandler.SendCommand(new LogoutCommand(logoutModel)).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the command model by hand from NumeroCol and JwtTokenOptions instead of through
        /// the mapper. A null vm throws ArgumentNullException before any command is sent.
        /// </summary>
        public async Task<LoginInfoVM> GetLoginInfo(LoginInfoAppServiceVM vm)
        {
            if (vm is null)
                throw new ArgumentNullException(nameof(vm));

            var jwtTokenOptions = new Telvorix.Integra.Local.Domain.Contracts.Model.LoginInfoCommandModel
            {
                NumeroCol = vm.NumeroCol,
                JwtTokenOptions = vm.JwtTokenOptions
            };
            var loginInfoModel = await _busHandler.SendCommand<LoginInfoModel, LoginInfoCommand>(new LoginInfoCommand(jwtTokenOptions)).ConfigureAwait(false);
            
            return _mapper.Map<LoginInfoVM>(loginInfoModel);
        }

        /// <summary>
        /// The caller gets back the handler's LoginParametersModel mapped to a new view model, not
        /// the input it passed in.
        /// </summary>
        public async Task<LoginParametersVM> GetParameters(LoginParametersVM plainLoginParametersVM)
        {
            LoginParametersModel loginParametersModel = _mapper.Map<LoginParametersModel>(plainLoginParametersVM);
            LoginParametersModel response = await _busHandler.SendCommand<LoginParametersModel, LoginParametersCommand>(new LoginParametersCommand(loginParametersModel)).ConfigureAwait(false);
            return _mapper.Map<LoginParametersVM>(response);
        }
    }
}
