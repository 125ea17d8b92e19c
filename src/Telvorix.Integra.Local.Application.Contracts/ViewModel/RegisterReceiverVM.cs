/*
 * Registers a receiver by its Guid id and display name.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class RegisterReceiverVM
    {
        public Guid ReceiverId { get; set; }
        public string ReceiverName { get; set; }
    }
}
