/*
 * Logs out the stored user. It reads the user from the login repository, copies the stored refresh
 * token onto the message's token options and passes those options to LogoutAsync. With nobody
 * stored it throws InvalidOperationException before calling LogoutAsync.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Login.Command;

namespace Telvorix.Integra.Local.Domain.Login.Handler
{
    /// <summary>
    /// Revoga o refresh token gravado e apaga o login.
    /// </summary>
    public class LogoutHandler : CommandHandler<LogoutCommand>
    {
        private readonly ILoginRepository _loginRepository;

        public LogoutHandler(IBusHandler bus, ILoginRepository loginRepository)
            : base(bus)
        {
            _loginRepository = loginRepository ?? throw new ArgumentNullException(nameof(loginRepository));
        }

        public override async Task Handle(LogoutCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var user = await _loginRepository.GetAsync().ConfigureAwait(false)
                ?? throw new InvalidOperationException("Nenhum usuário logado no sistema.");

            // The message's options are changed in place, so the caller's JwtTokenOptions object
            // ends up holding the stored refresh token.
            message.Entity.JwtTokenOptions.RefreshToken = user.RefreshToken;
            await _loginRepository.LogoutAsync(message.Entity.JwtTokenOptions).ConfigureAwait(false);
        }
    }
}
