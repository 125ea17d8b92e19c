/*
 * Endpoint that hands a group query to the group filter service and returns its paginated result.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.Group;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using System;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class MessageQueryGroupFilterController : ApiController
    {
        private readonly IMessageQueryGroupFilterAppService _appService;

        public MessageQueryGroupFilterController(IMessageQueryGroupFilterAppService appService)
        {
            _appService = appService ?? throw new ArgumentNullException(nameof(appService));
        }

        /// <summary>
        /// Web API maps this action to POST by its name and reads the complex parameter from the
        /// body; a null query is passed on unchecked.
        /// </summary>
        public PaginatedResultVM<object> Post(MessageQueryGroupVM query)
        {
            return _appService.Query(query);
        }
    }
}
