/*
 * Requires NumeroCol and Messages on the Entity of a MessageSendToWebCommand. Both messages take
 * their field names from MessageSendModel properties.
 */
using System.Globalization;
using FluentValidation;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Validation
{
    /// <summary>
    /// Validação para o envio de mensagens à web.
    /// </summary>
    public class MessageSendToWebValidation : AbstractValidator<MessageSendToWebCommand>
    {
        /// <summary>
        /// Construtor default.
        /// </summary>
        public MessageSendToWebValidation()
        {
            // Because of nameof, renaming the MessageSendModel property also changes the reported
            // field name.
            RuleFor(m => m.Entity.NumeroCol).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageSendModel.NumeroCol)))
                                          .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageSendModel.NumeroCol)));

            // An empty Messages collection fails NotEmpty even though it passes NotNull.
            RuleFor(m => m.Entity.Messages).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageSendModel.Messages)))
                                          .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageSendModel.Messages)));
        }
    }
}
