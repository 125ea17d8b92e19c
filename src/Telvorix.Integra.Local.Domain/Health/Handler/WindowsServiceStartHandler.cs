/*
 * Finds a Windows service by exact name or name prefix, ignoring case. It stops the service when a
 * restart is requested and starts it when it is not running, waiting up to 60 seconds for each
 * state. It returns Installed and Running flags; a missing service gives a default result after a
 * warning. The work runs synchronously and is returned as a completed Task.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Handlers;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Telvorix.Integra.Local.Domain.Health.Command;

namespace Telvorix.Integra.Local.Domain.Health.Handler
{
    /// <summary>
    /// Inicia (ou reinicia) um serviço do Windows achado pelo nome ou pelo início do nome, sem distinguir maiúsculas.
    /// Onde não há gerenciador de serviços do Windows (Mono no Linux), nenhum serviço é achado: "não instalado".
    /// </summary>
    public class WindowsServiceStartHandler : CommandHandler<WindowsServiceStartResultModel, WindowsServiceStartCommand>
    {
        /// <summary>
        /// If a WaitForStatus exceeds this limit, it throws System.ServiceProcess.TimeoutException,
        /// which escapes Handle.
        /// </summary>
        private static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(60);
        private readonly IIntegraLogger _logger;

        public WindowsServiceStartHandler(IBusHandler bus, IIntegraLogger logger)
            : base(bus)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public override Task<WindowsServiceStartResultModel> Handle(WindowsServiceStartCommand message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var request = message.Entity;
            // Prefix matching takes the first service, in GetServices order, whose name starts
            // with the given text; an empty ServiceName therefore matches the first service
            // listed.
            using (var service = GetServices().FirstOrDefault(s => request.UseStartWithToCompareServiceName
                ? s.ServiceName.StartsWith(request.ServiceName, StringComparison.OrdinalIgnoreCase)
                : string.Equals(s.ServiceName, request.ServiceName, StringComparison.OrdinalIgnoreCase)))
            {
                if (service == null)
                {
                    _logger.Warning(GetType().Name, $"Serviço {request.FriendlyName} ({request.ServiceName}) não instalado.");
                    return Task.FromResult(new WindowsServiceStartResultModel());
                }

                // A restart stops the service only if it is not already stopped, then waits for
                // Stopped before the start step below.
                if (request.RestartService && service.Status != ServiceControllerStatus.Stopped)
                {
                    _logger.Info(GetType().Name, $"Parando serviço {request.FriendlyName}...");
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, StatusTimeout);
                }

                if (service.Status != ServiceControllerStatus.Running)
                {
                    _logger.Info(GetType().Name, $"Iniciando serviço {request.FriendlyName}...");
                    // Start is called only from Stopped; a pending state such as StartPending is
                    // just waited on.
                    if (service.Status == ServiceControllerStatus.Stopped)
                        service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, StatusTimeout);
                }

                // Refresh rereads the status so the returned Running flag reflects the service
                // after the waits.
                service.Refresh();
                return Task.FromResult(new WindowsServiceStartResultModel { Installed = true, Running = service.Status == ServiceControllerStatus.Running });
            }
        }

        private static ServiceController[] GetServices()
        {
            try
            {
                return ServiceController.GetServices();
            }
            catch (NotImplementedException)
            {
                // An empty array makes the lookup above return null, which leads to the
                // not-installed result.
                return new ServiceController[0];
            }
        }
    }
}
