/*
 * PUT endpoint that asks the retry service to retry the messages described in the body.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using System;
using System.Web.Http;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class MessageRetryController : ApiController
    {
        private readonly IMessageRetryAppService _appService;

        public MessageRetryController(IMessageRetryAppService appService)
        {
            _appService = appService ?? throw new ArgumentNullException(nameof(appService));
        }

        /// <summary>
        /// Selected for PUT by its name. Ok is returned once Retry returns, and the body is not
        /// checked for null.
        /// </summary>
        public IHttpActionResult Put(MessageRetryVM vm)
        {
            _appService.Retry(vm);
            return Ok();
        }
    }
}
