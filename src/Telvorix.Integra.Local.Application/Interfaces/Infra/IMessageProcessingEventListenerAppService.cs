/*
 * Declares a listener with its own start and stop methods that does not derive from
 * IEventListenerAppService. Asynchronous calls record the start and finish of processing, register
 * a receiver and log initialization duration from a start time. Synchronous request methods return
 * processing responses, resource usage and plugin initialization telemetry view models.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.Application.Interfaces.Infra
{
    public interface IMessageProcessingEventListenerAppService
    {
        void StartListening(CancellationToken cancellationToken);
        void StopListening();
        Task Start(MessageProcessingStartVM data);
        Task Finish(MessageProcessingFinishVM data);
        Task RegisterReceiver(Guid receiverId, string receiverName);
        Task LogInitializeDuration(Guid receiverId, string plugin, string grouper, DateTime startDateTime);
        IEnumerable<MessageProcessingResponseVM> RequestMessageProcessing();
        MessagePluginResourceUsageVM RequestResourceUsage();
        IEnumerable<PluginInitializeTelemetryResponseVM> RequestPluginInitializeTelemetry();
    }
}
