/*
 * Command that carries the login host and redirect LoginParametersHandler encrypts. Its IsValid
 * adds no rules and passes only an empty ValidationResult.
 */
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Login.Command
{
    public class LoginParametersCommand : Command<LoginParametersModel>
    {
        public LoginParametersCommand(LoginParametersModel entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
