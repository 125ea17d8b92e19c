/*
 * Contract for object pools of running plugin instances, requested by domain friendly name and
 * payload metadata together with a creator delegate. It also reports per-pool counts, sets a
 * thread maximum, and cleans pools that are idle, that belong to one plugin, or that exceed the
 * object count limit.
 */
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Infra.Pool;
using Telvorix.Integra.Local.Receiver.Plugin;
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IMessagePluginPoolRepository
    {

        ObjectPool<MessageRunningPluginInstance> GetPool(string domainFriendlyName, ReceiverActionPluginPayloadMetadata metadata, Func<MessageRunningPluginInstance> objectCreator);

        IEnumerable<KeyValuePair<string, int>> GetPoolsCount();

        void SetThreadMax(int threadsMax);

        void CleanIdle();

        void CleanAllPluginPools(string plugin);

        void CleanIfExceededObjectCountLimit();

    }
}
