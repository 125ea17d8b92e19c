/*
 * Reports one service's memory use by name, as a whole number of megabytes.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Infra
{
    public class MemoryComsuptionNotificationVM
    {
        public string ServiceName { get; set; }
        public long MegaBytes { get; set; }
    }
}
