/*
 * Groups a set of error messages with a single support code string.
 */
using System.Collections.Generic;

namespace Telvorix.AnalirLight.Contracts.Core
{
    public class ErrorDescriptor
    {
        public IEnumerable<ErrorMessage> ErrorMessages { get; set; }
        public string SupportCode { get; set; }
    }
}
