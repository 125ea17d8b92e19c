/*
 * Passes a group query view model straight to the query bus and returns its paginated result with
 * untyped object items.
 */
using System;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.Group;
using Telvorix.Integra.Local.Application.Interfaces.Message;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessageQueryGroupFilterAppService : IMessageQueryGroupFilterAppService
    {
        private readonly IBusQueryHandler _busQueryHandler;

        public MessageQueryGroupFilterAppService(IBusQueryHandler busQueryHandler)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
        }

        /// <summary>
        /// There is no null check or mapping here; the query object, including null, reaches the
        /// handler exactly as given and runs synchronously.
        /// </summary>
        public PaginatedResultVM<object> Query(MessageQueryGroupVM query)
        {
            return _busQueryHandler.SendQuery<MessageQueryGroupVM, PaginatedResultVM<object>>(query);
        }
    }
}
