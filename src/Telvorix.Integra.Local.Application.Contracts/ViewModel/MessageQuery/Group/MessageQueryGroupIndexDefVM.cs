/*
 * Index definition for grouped queries, which adds the property names to output to the inherited
 * systems and types.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.Group
{
    public class MessageQueryGroupIndexDefVM : MessageQueryIndexDefVM
    {
        public IEnumerable<string> OutputProperties { get; set; }
    }
}
