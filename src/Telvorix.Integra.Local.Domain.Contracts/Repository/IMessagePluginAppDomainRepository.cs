/*
 * Registry of running plugin app domains. GetObject receives a plugin name together with a creator
 * delegate, and the registry also offers idle cleanup and per-domain resource usage reporting.
 */
using Telvorix.Integra.Local.Domain.Contracts.Model;

using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IMessagePluginAppDomainRepository
    {
        MessageRunningPluginAppDomain GetObject(string plugin, System.Func<MessageRunningPluginAppDomain> objectCreator);

        void CleanIdle();

        IEnumerable<MessagePluginAppDomainResourceUsageModel> GetResourceUsage();


    }
}
