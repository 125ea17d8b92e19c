/*
 * Encrypts the login host and redirect address with the login-parameters key and IV and returns
 * them in a new model. Nothing is awaited, so the result is an already completed task.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.CrossCutting.Security.Login;
using Telvorix.Integra.Local.CrossCutting.Security.Login.Interfaces;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Login.Command;

namespace Telvorix.Integra.Local.Domain.Login.Handler
{
    /// <summary>
    /// Endereços de login e de retorno, cifrados para o formulário de login (LoginFormHelper os decifra).
    /// </summary>
    public class LoginParametersHandler : CommandHandler<LoginParametersModel, LoginParametersCommand>
    {
        private readonly ISymmetricCrypt _symmetricCrypt;

        public LoginParametersHandler(IBusHandler bus, ISymmetricCrypt symmetricCrypt)
            : base(bus)
        {
            _symmetricCrypt = symmetricCrypt ?? throw new ArgumentNullException(nameof(symmetricCrypt));
        }

        public override Task<LoginParametersModel> Handle(LoginParametersCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            // Task.FromResult wraps the synchronous result only to fit the handler's asynchronous
            // signature.
            return Task.FromResult(new LoginParametersModel
            {
                LoginHost = Encrypt(message.Entity.LoginHost),
                LoginRedirect = Encrypt(message.Entity.LoginRedirect)
            });
        }

        /// <summary>
        /// Both fields go through this one helper, so they always share the same key and IV, and
        /// whatever decrypts them must use the same pair.
        /// </summary>
        private string Encrypt(string value) => _symmetricCrypt.Encrypt(value, LoginCryptKeys.LoginParametersKey, LoginCryptKeys.LoginParametersIV);
    }
}
