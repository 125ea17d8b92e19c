/*
 * Base validator that reports failures through the bus as domain notifications. Validation rejects
 * null first, then runs the FluentValidation rules. It raises one notification per failure and
 * returns true only when nothing failed.
 */
using FluentValidation;
using FluentValidation.Results;

using Belvevik.OnPremises.EContador.Domain.Contracts.Validations.Interfaces;

using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.Notifications;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Validations
{
    public abstract class Validator <TSource> : AbstractValidator<TSource>, Interfaces.IValidator<TSource >
    {
        readonly IBusHandler _bus;

        protected Validator(IBusHandler bus)
        {
            _bus = bus;
        }

        public bool Validation(TSource source)
        {
            if(source == null)
            {
                // Blocks until the async event has been raised, so the notification exists before
                // false is returned. The key is empty because no property is involved.
                _bus.RaiseEvent(new DomainNotification(string.Empty, $"Argumento '{typeof(TSource).Name}' nulo.")).ConfigureAwait(false).GetAwaiter().GetResult();

                return false;
            }

            var validationResult = Validate(source);

            if(validationResult.IsValid)
                return true;

            foreach(var validationFailure in validationResult.Errors)
                _bus.RaiseEvent(new DomainNotification(validationFailure.PropertyName, validationFailure.ErrorMessage)).ConfigureAwait(false).GetAwaiter().GetResult();

            return false;
        }

        /// <summary>
        /// Handles direct Validate calls with null by returning a failure named after the type,
        /// without running the rules.
        /// </summary>
        public override FluentValidation.Results.ValidationResult Validate(ValidationContext<TSource> context)
        {
            if (context == null || context.InstanceToValidate == null)
            {
                var className = typeof(TSource).Name;
                return new ValidationResult(new[] {new ValidationFailure(className, $"{className} cannot be null")});
            }

            return base.Validate(context);
        }
    }
}
