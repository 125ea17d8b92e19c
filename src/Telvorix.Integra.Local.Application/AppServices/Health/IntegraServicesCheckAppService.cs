/*
 * Checks selected integration services by sending a Windows service start command over the bus for
 * each service chosen in the view model. The public Check reads three flags and awaits the private
 * Check for each set flag, using a fixed service name, in the order API, receiver, sender. The
 * private Check builds the request and command, and logs any failure so that later services are
 * still checked.
 */
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Telvorix.Integra.Local.Domain.Health.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Health
{
    public class IntegraServicesCheckAppService
        : IIntegraServicesCheckAppService
    {
        private readonly IBusHandler _busHandler;
        private readonly IIntegraLogger _logger;

        /// <summary>
        /// Both dependencies are required, so a null argument throws ArgumentNullException at
        /// construction rather than at first use.
        /// </summary>
        public IntegraServicesCheckAppService(
            IBusHandler busHandler,
            IIntegraLogger logger)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// A null view model throws, and with all three flags false no command is sent; with
        /// CheckApi and CheckSender true, two commands go out, API first.
        /// </summary>
        public async Task Check(IntegraServicesCheckVM vm)
        {
            if (vm == null)
            {
                throw new ArgumentNullException(nameof(vm));
            }

            if (vm.CheckApi)
            {
                await Check("TELVORIX.INTEGRA.LOCAL.API")
                    .ConfigureAwait(false);
            }

            if (vm.CheckReceiver)
            {
                await Check("TELVORIX.INTEGRA.LOCAL.RECEIVER")
                    .ConfigureAwait(false);
            }

            if (vm.CheckSender)
            {
                await Check("TELVORIX.INTEGRA.LOCAL.SENDER")
                    .ConfigureAwait(false);
            }
        }

        private async Task Check(string serviceName)
        {
            try
            {
                var messageModel = new WindowsServiceStartRequestModel
                {
                    ServiceName = serviceName,
                    FriendlyName = serviceName,
                    UseStartWithToCompareServiceName = false
                };
                var command = new WindowsServiceStartCommand(messageModel);

                await _busHandler.SendCommand<WindowsServiceStartResultModel, WindowsServiceStartCommand>(command)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller's Check still completes
                // when one command fails.
                _logger.Error(GetType().Name, $"Falha ao verificar o serviço {serviceName}.", ex);
            }
        }
    }
}
