/*
 * Base for validated commands. It records its creation time and keeps the FluentValidation result
 * that Validate stores, so that Errors can expose those failures as ErrorMessage objects.
 */
using System;
using System.Collections.Generic;
using FluentValidation.Results;
using Telvorix.Core.Domain.ValueObjects;

namespace Telvorix.Core.Domain.Messages
{
    public abstract class Command : Message
    {
        private ValidationResult _validationResult;

        public DateTime Timestamp { get; private set; }

        public ValidationResult ValidationResult
        {
            get { return _validationResult; }
            set { _validationResult = value; }
        }

        public abstract bool IsValid();

        protected Command()
        {
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Stores the result before returning its IsValid flag, so later reads of ValidationResult
        /// or Errors see the same failures that decided the outcome.
        /// </summary>
        protected bool Validate(ValidationResult validationResult)
        {
            _validationResult = validationResult;
            return validationResult.IsValid;
        }

        /// <summary>
        /// Lazy iterator that needs ValidationResult to be set first. Each enumeration reads the
        /// current result again and yields new ErrorMessage objects that carry the property name.
        /// </summary>
        public IEnumerable<ErrorMessage> Errors
        {
            get
            {
                foreach (var error in _validationResult.Errors)
                    yield return new ErrorMessage(error.ErrorMessage) { PropertyName=error.PropertyName};
            }
        }
    }
}
