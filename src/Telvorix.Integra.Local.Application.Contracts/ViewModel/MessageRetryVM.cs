/*
 * Requests a retry for the messages whose Guid ids are listed.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageRetryVM
    {
        public IEnumerable<Guid> Ids { get; set; }
    }
}
