/*
 * Extends the base listener with a start overload that also takes a megabyte limit, and with a
 * method that sends the current process's consumption.
 */
using System.Threading;

namespace Telvorix.Integra.Local.Application.Interfaces.Infra
{
    public interface IMemoryConsumptionEventListenerAppService
        : IEventListenerAppService
    {
        void SendComsuptionFromCurrentProccess();
        void StartListening(int memoryMegaBytesLimitGuard, CancellationToken cancellationToken);
    }
}
