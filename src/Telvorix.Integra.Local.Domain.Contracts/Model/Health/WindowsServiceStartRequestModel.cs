/*
 * Request to start a Windows service by name, with a friendly name and flags for prefix-based name
 * matching and for restarting.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model.Health
{
    public class WindowsServiceStartRequestModel
    {
        public string ServiceName { get; set; }

        public string FriendlyName { get; set; }

        public bool UseStartWithToCompareServiceName { get; set; }

        public bool RestartService { get; set; }
    }
}
