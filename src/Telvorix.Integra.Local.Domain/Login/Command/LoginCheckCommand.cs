/*
 * Command that carries JWT token options for the login check. Its IsValid passes an empty
 * ValidationResult, so it adds no rules of its own.
 */
using FluentValidation.Results;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Login.Command
{
    public class LoginCheckCommand : Command<JwtTokenOptions>
    {
        public LoginCheckCommand(JwtTokenOptions entity) : base(entity)
        {
        }

        public override bool IsValid() => Validate(new ValidationResult());
    }
}
