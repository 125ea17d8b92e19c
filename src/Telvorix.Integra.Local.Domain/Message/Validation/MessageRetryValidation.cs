/*
 * Requires the Entity.Ids of a MessageRetryCommand to be neither null nor empty.
 */
using System.Globalization;
using FluentValidation;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Validation
{
    /// <summary>
    /// Validação de evento.
    /// </summary>
    public class MessageRetryValidation : AbstractValidator<MessageRetryCommand>
    {
        /// <summary>
        /// Construtor default.
        /// </summary>
        public MessageRetryValidation()
        {
            // An Ids value that is non-null but has no elements still fails, through NotEmpty.
            RuleFor(m => m.Entity.Ids).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "Ids"))
                                      .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "Ids"));
        }
    }
}
