/*
 * Outcome of a message attempt at a given time: success, whether a retry is allowed, and any
 * accompanying messages.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageResultVM
    {
        public DateTime DateTime { get; set; }
        public bool CanRetry { get; set; }
        public bool Success { get; set; }
        public IEnumerable<string> Messages { get; set; }
    }
}
