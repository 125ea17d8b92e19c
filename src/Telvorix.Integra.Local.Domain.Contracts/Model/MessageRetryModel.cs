/*
 * Lists the message Ids to retry.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageRetryModel
    {
        public IEnumerable<Guid> Ids { get; set; }
    }
}
