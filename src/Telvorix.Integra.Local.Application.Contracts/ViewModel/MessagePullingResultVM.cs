/*
 * A pull response: a NumeroCol value and the list of posts, each a MessagePullingResultItemVM.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessagePullingResultVM
    {
        public string NumeroCol { get; set; }

        public IEnumerable<MessagePullingResultItemVM> Posts { get; set; }
    }
}
