using FluentValidation.Results;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    /// <summary>
    /// Base dos comandos de mensagem sem entidade; os programas localizam o assembly do domínio por este tipo.
    /// </summary>
    public abstract class MessageCommand : Telvorix.Core.Domain.Messages.Command
    {
        public override bool IsValid() => Validate(new ValidationResult());
    }
}
