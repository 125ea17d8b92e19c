/*
 * Starts and stops processor monitoring, and reads processor time and available memory as
 * integers.
 */
namespace Telvorix.Integra.Local.Application.Interfaces.Infra
{
    public interface IPerformanceCounterAppService
    {
        void StartMonitoringProcessor();
        void StopMonitoringProcessor();
        int GetProcessorTime();
        int GetAvailableMemory();
    }
}
