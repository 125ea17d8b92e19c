/*
 * Forwards a message list query to the query bus and returns its paginated MessageVM result
 * unchanged.
 */
using System;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;
using Telvorix.Integra.Local.Application.Interfaces.Message;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessageQueryListFilterAppService : IMessageQueryListFilterAppService
    {
        private readonly IBusQueryHandler _busQueryHandler;

        public MessageQueryListFilterAppService(IBusQueryHandler busQueryHandler)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));

        }
        /// <summary>
        /// The query is neither checked nor mapped; the handler receives exactly what the caller
        /// passed and runs synchronously.
        /// </summary>
        public PaginatedResultVM<MessageVM> Query(MessageQueryListVM query)
        {
            return _busQueryHandler.SendQuery<MessageQueryListVM, PaginatedResultVM<MessageVM>>(query);
        }
    }
}
