/*
 * Base type holding a Guid identity plus any validation or processing error messages attached to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvorix.AnalirLight.Contracts.Core
{
    public class BaseEntity
    {
        public virtual Guid Id { get; set; }
        
        public IEnumerable<ErrorMessage> ErrorMessages { get; set; }
        /// <summary>
        /// True only when the list is non-null and holds at least one message.
        /// </summary>
        public bool HasError => ErrorMessages != null && ErrorMessages.Any();
    }
}
