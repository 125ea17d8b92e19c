/*
 * Two integer limits for a purge: how many message databases to keep, and the minimal queue size
 * in MB.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Health
{
    public class PurgeVM
    {
        public int PurgeMessageDataBasesToKeepCount { get; set; }
        public int PurgeQueuesMinimalMBSize { get; set; }
    }
}
