/*
 * Resource snapshot for one plugin: allocated and survived memory sizes as longs, processor time,
 * and string keys paired with int pool counts.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessagePluginAppDomainResourceUsageModel
    {
        public string Plugin { get; set; }

        public long TotalAllocatedMemorySize { get; set; }

        public long SurvivedMemorySize { get; set; }

        public TimeSpan TotalProcessorTime { get; set; }

        public IEnumerable<KeyValuePair<string, int>> PoolsCount { get; set; }
    }
}
