/*
 * GET endpoint that returns resource usage from the listener service as indented JSON. A nested
 * converter changes how key-value pairs are written; it only writes, and reading such pairs
 * through it throws.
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
    public class ResourceUsageController : ApiController
    {
        private readonly IMessageProcessingEventListenerAppService _appService;
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public ResourceUsageController(IMessageProcessingEventListenerAppService appService)
        {
            _appService = appService ?? throw new NullReferenceException(nameof(appService));
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented
            };
            // Applies to every KeyValuePair<string, object> or KeyValuePair<string, int> anywhere
            // in the returned object graph.
            _jsonSerializerSettings.Converters.Add(new MyConverter());

        }

        [HttpGet]
        public JsonResult<MessagePluginResourceUsageVM> Get()
        {
            return Json(_appService.RequestResourceUsage(), _jsonSerializerSettings);
        }

        private class MyConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                // Other pair types, such as KeyValuePair<string, long>, fall through to default
                // serialization.
                return objectType == typeof(KeyValuePair<string, object>) || objectType == typeof(KeyValuePair<string, int>);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // The pair is serialized on its own without indentation and written raw, so each
                // pair stays on one line inside the indented output, as an object with Key and
                // Value members.
                writer.WriteRawValue(JsonConvert.SerializeObject(value, Formatting.None));
            }
        }
    }
}
