/*
 * Command codes for message-processing notifications, with None as 0. The names on the last line
 * are aliases, so 128, 129 and 130 each have two names.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Infra
{
    public enum MessageProcessingNotificationCommand
    {
        None = 0,
        RequestMessageProcessingCommand = 128,
        RequestResourcesUsage = 129,
        RequestPluginInitializeTelemetry = 130,
        MessageProcessingRequest = 128, MessageProcessingResourceUsageRequest = 129, MessageProcessingTelemetryRequest = 130
    }
}
