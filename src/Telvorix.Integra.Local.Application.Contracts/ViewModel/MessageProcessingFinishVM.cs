/*
 * Reports a finished message: the receiver and message ids, whether it succeeded, and any text
 * messages it produced.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageProcessingFinishVM
    {
        public Guid ReceiverId { get; set; }
        public Guid MessageId { get; set; }
        public bool Success { get; set; }
        public IEnumerable<string> Messages { get; set; }
    }
}
