/*
 * Asks the command bus to start the CouchDB Windows service and returns the outcome as a view
 * model. Check builds a WindowsServiceStartCommand with a fixed service name, friendly name and
 * starts-with comparison flag. It sends the command through the injected bus handler and maps the
 * returned WindowsServiceStartResultModel with AutoMapper. The constructor rejects null
 * dependencies, so Check can use both without checking them.
 */
using AutoMapper;
using System;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Telvorix.Integra.Local.Domain.Health.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Health
{
    public class CouchdbServiceCheckAppService : ICouchdbServiceCheckAppService
    {
        private readonly IBusHandler _busHandler;
        private readonly IMapper _mapper;

        public CouchdbServiceCheckAppService(IBusHandler busHandler, IMapper mapper)
        {
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<WindowsServiceStartResultVM> Check()
        {
            // The service name and the UseStartWithToCompareServiceName flag go to the command
            // handler unchanged; how installed service names are matched against them is decided
            // there.
            var windowsServiceStartRequest = new WindowsServiceStartCommand(new WindowsServiceStartRequestModel
            {
                ServiceName = "APACHE COUCHDB",
                FriendlyName = "CouchDB",
                UseStartWithToCompareServiceName = true
            });

            // The result model is awaited without resuming on the captured context and then mapped
            // as is, so whatever the handler reports is what the caller sees.
            var commandResult = await this._busHandler.SendCommand<WindowsServiceStartResultModel, WindowsServiceStartCommand>(windowsServiceStartRequest).ConfigureAwait(false);

            return this._mapper.Map<WindowsServiceStartResultVM>(commandResult);
        }
    }
}
