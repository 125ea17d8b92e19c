/*
 * Holds a value with two optional error lists: HasError checks both lists, while ErrorMessage
 * joins only ErrorMessages.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telvorix.AnalirLight.Data.Models
{
    public class Result<TValue>
    {
        public ICollection<string> Error { get; set; }
        public ICollection<string> ErrorMessages { get; set; }

        public string ErrorMessage
        {
            // Joins with no separator, so ["a","b"] becomes "ab", and null gives an empty string;
            // Error entries never appear here.
            get { return ErrorMessages != null ? string.Concat(ErrorMessages) : ""; }
        }

        public bool HasError
        {
            get
            {
                // Null and empty collections both count as no error.
                return (Error != null && Error.Count > 0)
                    || (ErrorMessages != null && ErrorMessages.Count > 0);
            }
        }

        public TValue Value { get; set; }
    }
}
