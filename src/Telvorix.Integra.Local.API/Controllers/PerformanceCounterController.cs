/*
 * GET endpoint that reports processor time and available memory from the performance counter
 * service.
 */
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Telvorix.Integra.Local.API.Controllers
{
    public class PerformanceCounterController : ApiController
    {
        private readonly IPerformanceCounterAppService _performanceCounterAppService;

        public PerformanceCounterController(IPerformanceCounterAppService performanceCounterAppService)
        {
            _performanceCounterAppService = performanceCounterAppService ?? throw new NullReferenceException(nameof(performanceCounterAppService));
            // Called each time the controller is constructed, so processor monitoring has been
            // started before Get reads from it on this instance.
            _performanceCounterAppService.StartMonitoringProcessor();
        }

        [HttpGet]
        public HttpResponseMessage Get()
        {
            var data = new
            {
                ProcessorTime = _performanceCounterAppService.GetProcessorTime(),
                MemoryAvailable = _performanceCounterAppService.GetAvailableMemory()
            };

            // The anonymous object is serialized through content negotiation, with members named
            // ProcessorTime and MemoryAvailable.
            return Request.CreateResponse(HttpStatusCode.OK, data);
        }
    }
}
