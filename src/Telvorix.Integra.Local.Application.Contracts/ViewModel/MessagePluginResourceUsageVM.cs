/*
 * Aggregates plugin resource usage: pool counts keyed by name, other pool values as untyped
 * objects, and per-app-domain usage. It also carries a flag saying whether app-domain monitoring
 * is enabled.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessagePluginResourceUsageVM
    {
        public IEnumerable<KeyValuePair<string,int>> PluginPoolsCount { get; set; }
        public IEnumerable<KeyValuePair<string,object>> PluginPoolsOther { get; set; }
        public IEnumerable<MessagePluginResourceUsageAppDomainVM> AppDomains { get; set; }
        public bool AppDomainMonitoringEnabled { get; set; }
    }
}
