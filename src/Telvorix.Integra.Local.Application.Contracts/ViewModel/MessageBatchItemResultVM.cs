/*
 * Outcome of one batch item: its id and protocol, a success flag and an error message.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageBatchItemResultVM
    {
        public Guid Id { get; set; }
        public Guid Protocol { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
