using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Login.Command;

namespace Telvorix.Integra.Local.Domain.Login.Handler
{
    /// <summary>
    /// Usuário logado (ou null): passa às opções de token o refresh token gravado, com o qual os serviços obtêm
    /// seus tokens, e desfaz o login se o servidor de identidade não o aceita mais.
    /// </summary>
    public class LoginCheckHandler : CommandHandler<LoginInfoModel, LoginCheckCommand>
    {
        private readonly ILoginRepository _loginRepository;

        public LoginCheckHandler(IBusHandler bus, ILoginRepository loginRepository)
            : base(bus)
        {
            _loginRepository = loginRepository ?? throw new ArgumentNullException(nameof(loginRepository));
        }

        public override async Task<LoginInfoModel> Handle(LoginCheckCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var user = await _loginRepository.GetAsync().ConfigureAwait(false);
            if (user == null)
                return null;

            message.Entity.RefreshToken = user.RefreshToken;
            if (await _loginRepository.LogoutIfTokenIsInvalidOrExpired(message.Entity).ConfigureAwait(false))
                return null;

            return new LoginInfoModel { Login = user.Login, NumeroCol = user.NumeroCol };
        }
    }
}
