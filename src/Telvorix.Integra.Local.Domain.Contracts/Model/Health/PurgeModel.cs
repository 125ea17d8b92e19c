/*
 * Purge settings: how many message databases to keep, a queue size threshold named in megabytes,
 * and the queues concerned.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model.Health
{
    public class PurgeModel
    {
        public int PurgeMessageDataBasesToKeepCount { get; set; }

        public int PurgeQueuesMinimalMBSize { get; set; }

        public IEnumerable<string> Queues { get; set; }
    }
}
