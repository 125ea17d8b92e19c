/*
 * Defines which systems and message types a query covers. Each is held as a collection, with a
 * single-value shortcut property for each.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery
{
    public class MessageQueryIndexDefVM
    {
        public IEnumerable<Guid> Systems { get; set; } = new Guid[0];
        public Guid System
        {
            get
            {
                // Gives Guid.Empty when Systems is empty, as it is by default; FirstOrDefault
                // throws if Systems was set to null.
                return Systems.FirstOrDefault();
            }
            set
            {
                // Replaces the whole collection: with Systems {a, b}, setting System = c leaves
                // {c}. The Type setter behaves the same way.
                Systems = new[] { value };
            }
        }

        public IEnumerable<Guid> Types { get; set; } = new Guid[0];
        public Guid Type
        {
            get
            {
                return Types.FirstOrDefault();
            }
            set
            {
                Types = new[] { value };
            }
        }
    }
}
