/*
 * Pairs a plugin queue name with the ProcessarFila flag.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class QueueModel
    {
        public string PluginQueue { get; set; }

        public bool ProcessarFila { get; set; }
    }
}
