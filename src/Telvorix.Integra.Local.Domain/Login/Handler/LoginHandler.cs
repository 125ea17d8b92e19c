/*
 * Turns the encrypted authorization code from a LoginCommand into a signed-in user. The code is
 * decrypted with the authorization-code key and IV. A fresh token-options object is filled from
 * the configured options, the refresh token of any stored user and the authorization-code grant
 * type. It goes to ILoginRepository.LoginAsync, and only the returned user's login and COL number
 * come back to the caller.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Telvorix.Integra.Local.CrossCutting.Security.Login.Interfaces;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Domain.Login.Command;

namespace Telvorix.Integra.Local.Domain.Login.Handler
{
    /// <summary>
    /// Login pelo código de autorização que o formulário de login cifrou; com um usuário já logado, o repositório o recusa.
    /// </summary>
    public class LoginHandler : CommandHandler<LoginInfoModel, LoginCommand>
    {
        private readonly ISymmetricCrypt _symmetricCrypt;
        private readonly ILoginRepository _loginRepository;

        public LoginHandler(IBusHandler bus, ISymmetricCrypt symmetricCrypt, ILoginRepository loginRepository)
            : base(bus)
        {
            _symmetricCrypt = symmetricCrypt ?? throw new ArgumentNullException(nameof(symmetricCrypt));
            _loginRepository = loginRepository ?? throw new ArgumentNullException(nameof(loginRepository));
        }

        public override async Task<LoginInfoModel> Handle(LoginCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var configured = message.Entity.JwtTokenOptions;
            // The null-conditional means that with nobody stored, RefreshToken in the new options
            // is simply null.
            var signedIn = await _loginRepository.GetAsync().ConfigureAwait(false);
            // A new options object is built, so the decrypted code and grant type are never
            // written onto message.Entity.JwtTokenOptions.
            var options = new JwtTokenOptions
            {
                Address = configured.Address,
                ClientId = configured.ClientId,
                ClientSecret = configured.ClientSecret,
                Scope = configured.Scope,
                RedirectUri = configured.RedirectUri,
                RefreshToken = signedIn?.RefreshToken,
                GrantType = JwtTokenGrantType.AuthorizationCode,
                AuthorizationCode = _symmetricCrypt.Decrypt(message.Entity.EncryptedAuthorizationCode, LoginCryptKeys.AuthorizationCodeKey, LoginCryptKeys.AuthorizationCodeIV)
            };

            // The user is used with no null check, so LoginAsync must return a user or throw; a
            // null here fails at the next line.
            var user = await _loginRepository.LoginAsync(options).ConfigureAwait(false);

            return new LoginInfoModel { Login = user.Login, NumeroCol = user.NumeroCol };
        }
    }
}
