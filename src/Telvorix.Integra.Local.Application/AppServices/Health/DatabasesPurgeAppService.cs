/*
 * Purges databases for a set of queues made of the fixed "send" queue plus each queue the query
 * bus returns for the "plugin" prefix. Purge maps the incoming PurgeVM to a PurgeModel, puts the
 * gathered queue names on it and sends a DatabasesPurgeCommand through the command bus. The queue
 * lookup runs synchronously on the query handler, while the purge command is awaited.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.Health;
using Telvorix.Integra.Local.Application.Interfaces.Health;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Health;
using Telvorix.Integra.Local.Domain.Health.Command;

namespace Telvorix.Integra.Local.Application.AppServices.Health
{
    public class DatabasesPurgeAppService : IDatabasesPurgeAppService
    {
        private readonly IBusQueryHandler _busQueryHandler;
        private readonly IBusHandler _busHandler;
        private readonly IMapper _mapper;

        public DatabasesPurgeAppService(IBusQueryHandler busQueryHandler, IBusHandler busHandler, IMapper mapper)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task Purge(PurgeVM vm)
        {
            //Queue names (eg. plugin.*, send)
            List<string> queues = new List<string> { "send" };
            // The query carries only a prefix; each returned entry contributes its Name, so an
            // empty result leaves "send" as the only queue.
            IEnumerable<IntegraQueueInfoResultVM> plugInQueues = _busQueryHandler.SendQuery<IntegraQueueInfoQueryVM, IEnumerable<IntegraQueueInfoResultVM>>(new IntegraQueueInfoQueryVM
            {
                Prefix = "plugin"
            });
            queues.AddRange(plugInQueues.Select(queue => queue.Name));

            //Purge
            PurgeModel purgeModel = this._mapper.Map<PurgeModel>(vm);
            // Whatever Queues value the mapping produced is replaced. For example, plugin queues
            // "plugin.a" and "plugin.b" give ["send", "plugin.a", "plugin.b"], with "send" always
            // first.
            purgeModel.Queues = queues;

            // The command carries no result type, so Purge completes once the handler finishes and
            // returns nothing to the caller.
            await this._busHandler.SendCommand<DatabasesPurgeCommand>(new DatabasesPurgeCommand(purgeModel)).ConfigureAwait(false);
        }
    }
}
