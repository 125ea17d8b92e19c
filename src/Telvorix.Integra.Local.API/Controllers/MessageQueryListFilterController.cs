/*
 * Endpoint that hands a filtered list query to its service and returns a paginated page of
 * messages.
 */
using System;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;
using Telvorix.Integra.Local.Application.Interfaces.Message;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class MessageQueryListFilterController : ApiController
    {
        private readonly IMessageQueryListFilterAppService _appService;

        public MessageQueryListFilterController(IMessageQueryListFilterAppService appService)
        {
            _appService = appService ?? throw new ArgumentNullException(nameof(appService));
        }

        /// <summary>
        /// Web API maps this action to POST by its name and reads the query from the body; a null
        /// query is passed on unchecked.
        /// </summary>
        public PaginatedResultVM<MessageVM> Post(MessageQueryListVM query)
        {
            return _appService.Query(query);
        }
    }
}
