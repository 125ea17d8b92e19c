/*
 * Resource usage for one plugin's app domain: total allocated and survived memory sizes as long
 * values, plus total processor time.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessagePluginResourceUsageAppDomainVM
    {
        public string Plugin { get; set; }

        public long TotalAllocatedMemorySize { get; set; }

        public long SurvivedMemorySize { get; set; }

        public TimeSpan TotalProcessorTime { get; set; }
    }
}
