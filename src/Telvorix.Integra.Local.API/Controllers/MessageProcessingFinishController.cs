/*
 * POST endpoint that passes a finish notice to the message-processing listener service.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Infra;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class MessageProcessingFinishController : ApiController
    {
        private readonly IMessageProcessingEventListenerAppService _appService;

        public MessageProcessingFinishController(IMessageProcessingEventListenerAppService appService)
        {
            _appService = appService ?? throw new NullReferenceException(nameof(appService));
        }

        [HttpPost]
        public async Task<IHttpActionResult> Post([FromBody]MessageProcessingFinishVM data)
        {
            // A null body, caused by empty or unbindable content, gets 400 and the service is not
            // called.
            if (data == null)
                return BadRequest();

            await _appService.Finish(data).ConfigureAwait(false);
            // 200 is returned only after Finish completes; an exception from Finish goes to the
            // exception handler instead.
            return Ok();
        }
    }
}
