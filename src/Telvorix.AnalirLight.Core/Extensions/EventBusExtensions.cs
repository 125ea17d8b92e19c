using Telvorix.AnalirLight.Contracts;

namespace Telvorix.AnalirLight.Core.Extensions
{
    public static class EventBusExtensions
    {
        /// <summary>
        /// Shows a balloon on the tray icon (the tray app subscribes to TrayNotifyErrorEventMessage).
        /// </summary>
        public static void NotifyTrayError(this IEventBus eventBus, string title, string message)
        {
            eventBus.Publish(new TrayNotifyErrorEventMessage
            {
                EventArgs = new TrayNotifyErrorEventArgs { Title = title, Message = message, NotificationType = NotificationType.Error }
            });
        }
    }
}
