/*
 * Declares the rules a MessageAddForSendingCommand must pass. Five properties of its Entity are
 * required: JwtTokenOptions, AdmEndpoint, Offer, System and Data. Each property is checked with
 * NotNull and then NotEmpty, and both checks carry the same "required field" message.
 */
using System.Globalization;
using FluentValidation;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Validation
{
    /// <summary>
    /// Validação de evento.
    /// </summary>
    public class MessageAddForSendingValidation : AbstractValidator<MessageAddForSendingCommand>
    {
        /// <summary>
        /// Construtor default.
        /// </summary>
        public MessageAddForSendingValidation()
        {
            // The field name is produced with nameof on the JwtTokenOptions type, which yields the
            // text "JwtTokenOptions". The invariant culture does not change the output, since the
            // only argument is a string.
            RuleFor(m => m.Entity.JwtTokenOptions).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(JwtTokenOptions)))
                                                  .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(JwtTokenOptions)));

            // Format example: "AdmEndpoint" gives "O campo AdmEndpoint é obrigatório.". NotEmpty
            // also rejects empty or whitespace strings, empty collections and default values, so
            // NotNull only separates out the null case.
            RuleFor(m => m.Entity.AdmEndpoint).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "AdmEndpoint"))
                                              .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "AdmEndpoint"));

            RuleFor(m => m.Entity.Offer).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "Offer"))
                                        .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "Offer"));

            RuleFor(m => m.Entity.System).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "System"))
                                         .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "System"));

            RuleFor(m => m.Entity.Data).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "Data"))
                                       .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", "Data"));
        }
    }
}
