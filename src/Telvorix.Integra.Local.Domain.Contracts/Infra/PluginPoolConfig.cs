/*
 * Holds the bounds for a pool of plugin instances, defaulting to a maximum of 50 and a minimum of
 * 10 until set.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Infra
{
    public class PluginPoolConfig
    {
        private const int PluginPoolInstancesMaxDefault = 50;

        private const int PluginPoolInstancesMinDefault = 10;

        public int PluginPoolInstancesMax { get; set; } = PluginPoolInstancesMaxDefault;

        public int PluginPoolInstancesMin { get; set; } = PluginPoolInstancesMinDefault;
    }
}
