/*
 * FluentValidation validator that also runs a DataAnnotations strategy, the full one by default.
 * Its RuleFor overloads hide the base ones with new: each tells the strategy about the expression
 * before registering the Fluent rule. Calls made through an AbstractValidator reference therefore
 * skip the strategy. Validate returns attribute failures first, then Fluent failures, in one
 * result.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using FluentValidation;
using FluentValidation.Results;
using Telvorix.AnalirLight.Contracts.Messaging;

namespace Telvorix.AnalirLight.ViewModel.Validation
{
    public class Validator<T> : AbstractValidator<T>
    {
        private DataAnnotationValidatorStrategy<T> _dataAnnotationsValidatorStrategy;

        public Validator()
            : this(new FullDataAnnotationValidatorStrategy<T>())
        { }

        public Validator(DataAnnotationValidatorStrategy<T> dataAnnotationsValidatorStrategy)
        {
            _dataAnnotationsValidatorStrategy = dataAnnotationsValidatorStrategy;
        }

        public new IRuleBuilderInitial<T, TEntity> RuleFor<TEntity>(Expression<System.Func<T, TEntity>> expression)
        {
            _dataAnnotationsValidatorStrategy.RuleFor(expression);

            return base.RuleFor(expression);
        }

        public new IRuleBuilderInitial<T, ICollection<TEntity>> RuleFor<TEntity>(Expression<System.Func<T, ICollection<TEntity>>> expression)
        {
            _dataAnnotationsValidatorStrategy.RuleFor(expression);

            return base.RuleFor(expression);
        }

        /// <summary>
        /// Both validations always run and neither stops the other; the combined list keeps each
        /// source's own order.
        /// </summary>
        public override ValidationResult Validate(ValidationContext<T> context)
        {
            var instance = context.InstanceToValidate;
            var dataAnnotationErrors = _dataAnnotationsValidatorStrategy.Validate(instance);
            var errors = new List<ValidationFailure>();
            var dataAnnotationsValidationResult = new ValidationResult(dataAnnotationErrors);
            var fluentValidationResult = base.Validate(context);

            foreach (var error in dataAnnotationsValidationResult.Errors)
                errors.Add(error);

            foreach (var error in fluentValidationResult.Errors)
                errors.Add(error);

            return new ValidationResult(errors);
        }
    }
}
