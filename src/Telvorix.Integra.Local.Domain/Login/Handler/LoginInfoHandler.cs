/*
 * Answers who is logged in. With token options present it delegates to LoginCheckCommand over the
 * bus. When options are missing or that check returns null, it falls back to a model holding only
 * the configured COL number.
 */
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Login.Command;

namespace Telvorix.Integra.Local.Domain.Login.Handler
{
    /// <summary>
    /// Usuário logado; sem login, o número COL configurado.
    /// </summary>
    public class LoginInfoHandler : CommandHandler<LoginInfoModel, LoginInfoCommand>
    {
        public LoginInfoHandler(IBusHandler bus)
            : base(bus)
        {
        }

        /// <summary>
        /// Unlike the other handlers it does not check message for null, so a null message fails at
        /// message.Entity.
        /// </summary>
        public override async Task<LoginInfoModel> Handle(LoginInfoCommand message)
        {
            var loggedUser = message.Entity.JwtTokenOptions == null
                ? null
                : await bus.SendCommand<LoginInfoModel, LoginCheckCommand>(new LoginCheckCommand(message.Entity.JwtTokenOptions)).ConfigureAwait(false);

            return loggedUser ?? new LoginInfoModel { NumeroCol = message.Entity.NumeroCol };
        }
    }
}
