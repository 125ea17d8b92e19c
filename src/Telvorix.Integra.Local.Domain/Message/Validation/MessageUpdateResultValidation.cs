/*
 * Validates a MessageUpdateResultCommand in layers. MessageToUpdate and Messages are always
 * required. Id and Rev are checked only when MessageToUpdate exists. DeliveryDateTime is required
 * only when Success is true.
 */
using System.Globalization;
using FluentValidation;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.Domain.Message.Validation
{
    /// <summary>
    /// Validação de evento.
    /// </summary>
    public class MessageUpdateResultValidation : AbstractValidator<MessageUpdateResultCommand>
    {
        /// <summary>
        /// Construtor default.
        /// </summary>
        public MessageUpdateResultValidation()
        {
            RuleFor(m => m.Entity.MessageToUpdate).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageUpdateResultModel.MessageToUpdate)))
                                            .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageUpdateResultModel.MessageToUpdate)));

            // This guard stops the Id and Rev rules from reading through a null MessageToUpdate,
            // so a missing object is reported only by the rule above.
            When(m => m.Entity.MessageToUpdate != null, () =>
            {
            // The reported name is composed as "MessageToUpdate.Id", giving "O campo
            // MessageToUpdate.Id é obrigatório.".
            RuleFor(m => m.Entity.MessageToUpdate.Id).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", $"{nameof(MessageUpdateResultModel.MessageToUpdate)}.{nameof(MessageModel.Id)}"))
                                                     .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", $"{nameof(MessageUpdateResultModel.MessageToUpdate)}.{nameof(MessageModel.Id)}"));

            RuleFor(m => m.Entity.MessageToUpdate.Rev).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", $"{nameof(MessageUpdateResultModel.MessageToUpdate)}.{nameof(MessageModel.Rev)}"))
                                                      .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", $"{nameof(MessageUpdateResultModel.MessageToUpdate)}.{nameof(MessageModel.Rev)}"));
            });

            // When Success is false, DeliveryDateTime is not checked at all.
            When(m => m.Entity.Success, () =>
            {
                // If this property is a non-nullable date, NotNull always passes and only NotEmpty
                // catches an unset default value.
                RuleFor(m => m.Entity.DeliveryDateTime).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageUpdateResultModel.DeliveryDateTime)))
                                                       .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageUpdateResultModel.DeliveryDateTime)));
            });

            // Messages sits outside both conditions, so it is required whether Success is true or
            // false.
            RuleFor(m => m.Entity.Messages).NotNull().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageUpdateResultModel.Messages)))
                                           .NotEmpty().WithMessage(string.Format(CultureInfo.InvariantCulture, "O campo {0} é obrigatório.", nameof(MessageUpdateResultModel.Messages)));
        }
    }
}
