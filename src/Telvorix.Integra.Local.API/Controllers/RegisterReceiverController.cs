/*
 * POST endpoint that registers a receiver's id and name with the message-processing listener
 * service.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Infra;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class RegisterReceiverController : ApiController
    {
        private readonly IMessageProcessingEventListenerAppService _appService;

        public RegisterReceiverController(IMessageProcessingEventListenerAppService appService)
        {
            _appService = appService ?? throw new NullReferenceException(nameof(appService));
        }

        [HttpPost]
        public async Task<IHttpActionResult> Post([FromBody]RegisterReceiverVM data)
        {
            // A null body gets 400 and nothing is registered. Otherwise 200 is returned after
            // RegisterReceiver completes, and an exception from it goes to the exception handler.
            if (data == null)
                return BadRequest();

            await _appService.RegisterReceiver(data.ReceiverId,data.ReceiverName).ConfigureAwait(false);
            return Ok();
        }
    }
}
