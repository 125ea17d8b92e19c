/*
 * Looks up messages by a list of ids and returns them as view models. Query rejects a null query
 * and builds a MessageQueryDetailBulkModel marked as an unknown database, without message data. It
 * sends this model synchronously through the query bus and maps the resulting models with
 * AutoMapper.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessageQueryListByIdAppService : IMessageQueryListByIdAppService
    {
        private readonly IBusQueryHandler _busQueryHandler;

        private readonly IMapper _mapper;
        public MessageQueryListByIdAppService(IBusQueryHandler busQueryHandler, IMapper mapper)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public IEnumerable<MessageVM> Query(MessageQueryListByIdVM query)
        {
            if(query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            // No Database is named and IsUnknownDatabase is true, so finding where each id lives
            // is left to the query handler. IncludeData is false, so message payloads are not
            // requested.
            IEnumerable<MessageModel> queryResult = _busQueryHandler.SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(new MessageQueryDetailBulkModel
            {
                IsUnknownDatabase = true,
                Ids = query.Ids,
                IncludeData = false
            });
            // The whole sequence is mapped in one call, so the result has one view model per model
            // the handler returned.
            return _mapper.Map<IEnumerable<MessageVM>>(queryResult);
        }
    }
}
