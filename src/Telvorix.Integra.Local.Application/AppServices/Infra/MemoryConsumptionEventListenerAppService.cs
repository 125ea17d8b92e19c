/*
 * Restarts Integra services whose reported memory use exceeds a configured limit, and lets each
 * process report its own use. SendComsuptionFromCurrentProccess writes one JSON line with the
 * working set in megabytes and the upper-case process name to a named pipe client. On the
 * listening side, StartListening stores the limit before starting the base listener. Each payload
 * reaching OnEvent is checked against the known service names and compared with the limit, and may
 * lead RestartService to send a WindowsServiceStartCommand. _isServiceRestarting records which
 * services have a restart in progress.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Infra;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using HealthCommands = Telvorix.Integra.Local.Domain.Health.Command;
using HealthModels = Telvorix.Integra.Local.Domain.Contracts.Model.Health;

namespace Telvorix.Integra.Local.Application.AppServices.Infra
{
    public class MemoryConsumptionEventListenerAppService : NamedPipeEventListenerAppService, IMemoryConsumptionEventListenerAppService
    {
        private const string _pipeNameSufix = ".Memory";
        private readonly string _currentProcessNameUpperCase = GetCurrentProccessName().ToUpperInvariant();
        /// <summary>
        /// Per service name, true while a restart command for it is pending. Entries are set back
        /// to false, not removed, when the command ends. Keys use the default case-sensitive
        /// comparer, unlike the name set below.
        /// </summary>
        private readonly Dictionary<string, bool> _isServiceRestarting = new Dictionary<string, bool>(); // Ex.: <Telvorix.Integra.Local.Sender, true>

        // Serviços da solução Integra que podem ser reiniciados por consumo de memória.
        private readonly HashSet<string> _integraProcessesNamesUperCase = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "TELVORIX.INTEGRA.LOCAL.API",
            "TELVORIX.INTEGRA.LOCAL.SENDER",
            "TELVORIX.INTEGRA.LOCAL.RECEIVER",
            "TELVORIX.INTEGRA.LOCAL.HEALTH"
        };
        private readonly IBusHandler _busHandler;
        private readonly IIntegraLogger _logger;
        /// <summary>
        /// Limit in megabytes set by StartListening(int, CancellationToken); zero or a negative
        /// value turns restarts off in OnEvent.
        /// </summary>
        private int _memoryMegaBytesLimitGuard;

        public MemoryConsumptionEventListenerAppService(IBusHandler busHandler, IIntegraLogger logger) : base(_pipeNameSufix, logger)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Connect waits up to 2000 ms. A timeout is logged as a warning, and any other exception
        /// from connecting or writing is logged as an error instead of being rethrown.
        /// </summary>
        public void SendComsuptionFromCurrentProccess()
        {
            var destinationProcessName = "TELVORIX.INTEGRA.LOCAL.HEALTH";
            _logger.Info(GetType().Name, $"Enviando consumo de memória para o processo {destinationProcessName}.");
            try
            {
                using (var namedPipeClient = new NamedPipeClientStream(destinationProcessName + "." + _pipeNameSufix))
                {
                    namedPipeClient.Connect(2000);

                    var streamWriter = new StreamWriter(namedPipeClient);

                    var request = JsonConvert.SerializeObject(new MemoryComsuptionNotificationVM
                    {
                        MegaBytes = GetCurrentMemoryComsuptionMegaBytes(),
                        ServiceName = _currentProcessNameUpperCase
                    });
                    streamWriter.WriteLine(request);
                    // Flush is needed because the writer itself is never disposed, and disposing
                    // the pipe client does not push text still buffered in the writer.
                    streamWriter.Flush();
                }
            }
            catch (TimeoutException)
            {
                _logger.Warning(GetType().Name, $"Não foi possível enviar consumo de memória para {destinationProcessName}. Talvez o serviço esteja parado.");
            }
            catch (Exception exception)
            {
                _logger.Error(GetType().Name, $"Falha ao enviar consumo de memória para o processo {destinationProcessName}.", exception);
            }
        }

        /// <summary>
        /// The limit is stored before the listener starts. Until then the field is 0, which OnEvent
        /// treats as restarts disabled.
        /// </summary>
        public void StartListening(int memoryMegaBytesLimitGuard, CancellationToken cancellationToken)
        {
            _memoryMegaBytesLimitGuard = memoryMegaBytesLimitGuard;
            StartListening(cancellationToken);
        }

        /// <summary>
        /// Rejects null payloads, empty names and names outside the known set, compared ignoring
        /// case; invalid JSON makes DeserializeObject throw. A restart needs a non-interactive
        /// process, a positive limit and a value strictly above it: with a limit of 500, a report
        /// of 512 restarts the service and 500 does not. The restart is waited on synchronously, so
        /// OnEvent returns only after the command completes.
        /// </summary>
        protected override void OnEvent(string data, Action<string> callback)
        {
            var memoryComsuptionNotification = JsonConvert.DeserializeObject<MemoryComsuptionNotificationVM>(data);
            if (memoryComsuptionNotification is null
                || string.IsNullOrEmpty(memoryComsuptionNotification.ServiceName)
                || !_integraProcessesNamesUperCase.Contains(memoryComsuptionNotification.ServiceName))
            {
                _logger.Warning(GetType().Name, "Notificação de consumo de memória de serviço desconhecido.");
                return;
            }

            bool shouldRestartService = !Environment.UserInteractive
                                     && _memoryMegaBytesLimitGuard > 0
                                     && memoryComsuptionNotification.MegaBytes > _memoryMegaBytesLimitGuard;

            if (shouldRestartService)
                RestartService(memoryComsuptionNotification).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Integer division truncates the working set to whole megabytes: 157,286,400 bytes gives
        /// 150, and 1,048,575 bytes gives 0.
        /// </summary>
        private static long GetCurrentMemoryComsuptionMegaBytes()
        {
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                return currentProcess.WorkingSet64 / 1048576;
            }
        }

        /// <summary>
        /// Returns at once if the service already has a restart pending. Otherwise it marks the
        /// service, logs, sends the command and clears the mark in finally, so a failed command
        /// does not block later restarts.
        /// </summary>
        private async Task RestartService(MemoryComsuptionNotificationVM memoryComsuptionNotification)
        {
            bool isServiceRestarting = _isServiceRestarting.TryGetValue(memoryComsuptionNotification.ServiceName, out bool isRestarting) && isRestarting;
            if (isServiceRestarting) // Realiza essa validação pois pode-se receber mais de um evento antes do serviço terminar de reiniciar.
                return;

            _isServiceRestarting[memoryComsuptionNotification.ServiceName] = true;

            try
            {
                string loggerMessage = $"O serviço '{memoryComsuptionNotification.ServiceName}' será reiniciado pois está consumindo" +
                    $" {memoryComsuptionNotification.MegaBytes} MB do limite de {_memoryMegaBytesLimitGuard} MB configurado.";
                _logger.Warning(GetType().Name, loggerMessage);

                // The reported process name fills both ServiceName and FriendlyName.
                var command = new HealthCommands.WindowsServiceStartCommand(new HealthModels.WindowsServiceStartRequestModel
                {
                    ServiceName = memoryComsuptionNotification.ServiceName,
                    FriendlyName = memoryComsuptionNotification.ServiceName,
                    UseStartWithToCompareServiceName = false,
                    RestartService = true
                });

                await _busHandler.SendCommand<HealthModels.WindowsServiceStartResultModel, HealthCommands.WindowsServiceStartCommand>(command).ConfigureAwait(false);
            }
            finally
            {
                _isServiceRestarting[memoryComsuptionNotification.ServiceName] = false;
            }
        }
    }
}
