/*
 * Error text with an optional property name. FromStrings lazily wraps each string as an
 * ErrorMessage that has no property name.
 */
using System.Collections.Generic;

namespace Telvorix.Core.Domain.ValueObjects
{
    public class ErrorMessage
    {

        public ErrorMessage(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public string PropertyName { get; set; }

        public static IEnumerable<ErrorMessage> FromStrings(IEnumerable<string> messages)
        {
            foreach (var message in messages)
            {
                yield return new ErrorMessage(message);
            }
        }
    }
}
