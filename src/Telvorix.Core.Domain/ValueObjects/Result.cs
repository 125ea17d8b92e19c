/*
 * Operation outcome that collects failures in two lists, plain strings in Error and ErrorMessage
 * objects in ErrorMessages, and exposes them as a flag and as comma-joined text. Success and
 * Failed build instances; Result<TValue> adds a value, which Failed<TResult> leaves at its
 * default.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telvorix.Core.Domain.ValueObjects
{
    public class Result
    {

        public virtual ICollection<string> Error { get; set; }
        public virtual ICollection<ErrorMessage> ErrorMessages { get; set; }

        /// <summary>
        /// Prefers ErrorMessages and joins only their texts; Error is used only when that list is
        /// empty. For example, Error ["a"] with ErrorMessages ["b","c"] gives "b,c" here, while
        /// GetMessage gives "a".
        /// </summary>
        public virtual string ErrorMessage
        {
            get
            {
                if (ErrorMessages.Any())
                    return string.Join(",", ErrorMessages.Select(e =>
                        e.Message));

                return string.Join(",", Error);
            }
        }

        /// <summary>
        /// Returns false whenever either list is null; otherwise returns true if either list holds
        /// an item.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (Error == null || ErrorMessages == null)
                    return false;
                    
                return Error.Any() || ErrorMessages.Any();
            }
        }

        public Result()
        {
            Error = new List<string>();
            ErrorMessages = new List<ErrorMessage>();
        }

        public Result(string errorMessage) : this(new[] { errorMessage })
        {
            
        }

        /// <summary>
        /// Runs the parameterless constructor first, so ErrorMessages is an empty list while Error
        /// becomes a copied list of the given strings.
        /// </summary>
        public Result(IEnumerable<string> errorMessages) : this()
        {
            Error = errorMessages.ToList();
        }

        /// <summary>
        /// Uses the opposite order from ErrorMessage: strings in Error win, and ErrorMessages are
        /// joined only when Error is empty.
        /// </summary>
        public string GetMessage()
        {
            if (Error.Any())
                return string.Join(",", Error);
            else
                return string.Join(",", ErrorMessages.Select(s => s.Message));
        }

        /// <summary>
        /// Os itens da lista não podem ser nulos
        /// </summary>
        /// <param name="errorMessage"></param>
        public void Add(params string[] errorMessage)
        {
            // A null array is ignored and null items are skipped, so Add("a", null) stores only
            // "a".
            if (errorMessage == null) return;

            foreach (var error in errorMessage.Where(result => result != null))
            {
                Error.Add(error);
            }

        }

        /// <summary>
        /// Os itens da lista não podem ser nulos
        /// </summary>
        /// <param name="errorMessage"></param>
        public void Add(params ErrorMessage[] errorMessage)
        {
            if (errorMessage == null) return;

            foreach (var error in errorMessage.Where(result => result != null))
            {
                ErrorMessages.Add(error);
            }

        }

        public static Result Success()
        {
            return new Result();
        }

        public static Result<TResult> Success<TResult>(TResult result)
        {
            return new Result<TResult>(result);
        }

        /// <summary>
        /// With no arguments this returns a Result whose HasError is false, the same as Success.
        /// </summary>
        public static Result Failed(params ErrorMessage[] errors)
        {
            var valueObject = new Result();
            valueObject.Add(errors);
            return valueObject;
        }

        public static Result<TResult> Failed<TResult>(params ErrorMessage[] errors)
        {
            var valueObject = new Result<TResult>(default(TResult));
            valueObject.Add(errors);
            return valueObject;
        }

    }

    public class Result<TValue> : Result
    {

        public Result()
        {
        }

        public Result(string errorMessage) : base(errorMessage)
        {
        }

        public Result(IEnumerable<string> errorMessages) : base(errorMessages)
        {
        }

        /// <summary>
        /// Chains implicitly to the base parameterless constructor, so both lists start empty. For
        /// Result&lt;string&gt;, calling new Result&lt;string&gt;(text) directly binds to the
        /// error-message constructor instead; Success&lt;TResult&gt; reaches this one because its
        /// call is bound inside the generic method.
        /// </summary>
        public Result(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; set; }

    }
}
