/*
 * Settable receiver id and name, which RegisterExternalReceiverHandler hands to the repository.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class RegisterExternalReceiverCommand : MessageCommand
    {
        public Guid ReceiverId { get; set; }

        public string ReceiverName { get; set; }
    }
}
