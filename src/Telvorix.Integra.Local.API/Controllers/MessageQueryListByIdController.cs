/*
 * Endpoint that hands an id-based list query to its service and returns the matching messages as a
 * plain sequence.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;
using Telvorix.Integra.Local.Application.Interfaces.Message;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class MessageQueryListByIdController: ApiController
    {
        private readonly IMessageQueryListByIdAppService _appService;

        public MessageQueryListByIdController(IMessageQueryListByIdAppService appService)
        {
            _appService = appService ?? throw new ArgumentNullException(nameof(appService));
        }
        /// <summary>
        /// Web API maps this action to POST by its name and reads the query from the body; a null
        /// query is passed on unchecked.
        /// </summary>
        public IEnumerable<MessageVM> Post(MessageQueryListByIdVM query)
        {
            return _appService.Query(query);
        }
    }
}
