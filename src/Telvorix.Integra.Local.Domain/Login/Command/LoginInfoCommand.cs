/*
 * Command that carries the login info model LoginInfoHandler reads. Its IsValid passes an empty
 * ValidationResult, so it adds no rules of its own.
 */
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Login.Command
{
    public class LoginInfoCommand : Command<LoginInfoCommandModel>
    {
        public LoginInfoCommand(LoginInfoCommandModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
