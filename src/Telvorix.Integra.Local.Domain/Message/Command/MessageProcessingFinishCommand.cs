/*
 * Bus command of plain settable properties: a receiver and message id, a success flag and text
 * lines. MessageCommand validates it.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessageProcessingFinishCommand : MessageCommand
    {
        public Guid ReceiverId { get; set; }

        public Guid MessageId { get; set; }

        public bool Success { get; set; }

        public IEnumerable<string> Messages { get; set; }
    }
}
