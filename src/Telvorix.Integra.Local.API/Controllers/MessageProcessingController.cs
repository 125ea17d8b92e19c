/*
 * GET endpoint that returns the listener service's message-processing responses as indented JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Results;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Infra;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class MessageProcessingController : ApiController
    {
        private readonly IMessageProcessingEventListenerAppService _appService;
        /// <summary>
        /// Built once per controller instance; indentation only changes the layout of the response
        /// text.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public MessageProcessingController(IMessageProcessingEventListenerAppService appService)
        {
            _appService = appService ?? throw new NullReferenceException(nameof(appService));
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented
            };
        }

        [HttpGet]
        public JsonResult<IEnumerable<MessageProcessingResponseVM>> Get()
        {
            // RequestMessageProcessing is called synchronously, and its result is serialized with
            // these settings instead of the JSON formatter's defaults.
            return Json(_appService.RequestMessageProcessing(), _jsonSerializerSettings);
        }
    }
}
