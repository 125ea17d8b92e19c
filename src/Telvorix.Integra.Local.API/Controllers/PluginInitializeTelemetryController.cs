/*
 * Handles plugin initialization telemetry. POST records one initialization entry with the listener
 * service, and GET returns the recorded telemetry as indented JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Infra;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class PluginInitializeTelemetryController : ApiController
    {
        private readonly IMessageProcessingEventListenerAppService _appService;
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public PluginInitializeTelemetryController(IMessageProcessingEventListenerAppService appService)
        {
            _appService = appService ?? throw new NullReferenceException(nameof(appService));
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented
            };
        }

        [HttpPost]
        public async Task<IHttpActionResult> Post([FromBody]LogInitializeDurationVM data)
        {
            // A null body gets 400. Otherwise its four fields are passed separately to
            // LogInitializeDuration, and 200 follows once that call completes.
            if (data == null)
                return BadRequest();

            await _appService.LogInitializeDuration(data.ReceiverId, data.Plugin, data.Grouper, data.StartDateTime).ConfigureAwait(false);
            return Ok();
        }

        [HttpGet]
        public JsonResult<IEnumerable<PluginInitializeTelemetryResponseVM>> Get()
        {
            // Called synchronously and serialized with the indented settings built in the
            // constructor, not the formatter's defaults.
            return Json(_appService.RequestPluginInitializeTelemetry(), _jsonSerializerSettings);
        }

    }
}
