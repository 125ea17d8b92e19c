/*
 * Defines the messages published on the event bus; each class reports a fixed EventType, and some
 * add a payload. Most carry nothing but their type, while the resize, loading overlay, file
 * watcher, alert and tray messages add fields. Subscribers are found by the message's class, so
 * the EventType value alone does not decide who receives a message.
 */
using System.IO;
using Telvorix.AnalirLight.Contracts;

namespace Telvorix.AnalirLight.Core
{
    public class UnAuthorizedAccessEventMessage : IEventMessage { public EventType EventType => EventType.AccessViolation; }

    public class NotifyUserContextRefreshEvent : IEventMessage { public EventType EventType => EventType.UserContextRefreshNotification; }

    public class TrayDataRefreshNotificationEvent : IEventMessage { public EventType EventType => EventType.TrayDataRefreshNotification; }

    public class NotifyOpenQueueWindowEvent : IEventMessage { public EventType EventType => EventType.OpenQueueWindow; }

    public class NotifyApplicationCloseEvent : IEventMessage { public EventType EventType => EventType.CloseApplication; }

    public class NotifyDesconectarEvent : IEventMessage { public EventType EventType => EventType.Desconectar; }

    public class NotifyLoginNavigatedEvent : IEventMessage { public EventType EventType => EventType.UserNotification; }

    public class NotifyOpenAboutUsEvent : IEventMessage { public EventType EventType => EventType.OpenAboutUs; }

    public class WindowResizeEvent : IEventMessage
    {
        public EventType EventType => EventType.ChangeHeightWidth;
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class ToggleLoadingEvent : IEventMessage
    {
        public EventType EventType => EventType.ToggleOverlay;
        public bool Show { get; set; }
    }

    public class FileWatcherEvent : IEventMessage
    {
        public EventType EventType => EventType.FileWatcherNotification;
        public string fileName { get; set; }
        public string Fullpath { get; set; }
        public string OldName { get; set; }
        /// <summary>
        /// WatcherChangeTypes from System.IO is a flags enum, so one value can combine Created,
        /// Deleted, Changed and Renamed.
        /// </summary>
        public WatcherChangeTypes fileEventType { get; set; }
        public bool IsFolderEventTriggered { get; set; }
    }

    public class NotifyOpenAlertMessageEvent : IEventMessage
    {
        /// <summary>
        /// The alert's title, content and link are set once here and exposed read-only, unlike the
        /// settable payloads of the other messages.
        /// </summary>
        public NotifyOpenAlertMessageEvent(string titulo, string conteudo, string link)
        {
            Titulo = titulo;
            Conteudo = conteudo;
            Link = link;
        }

        public EventType EventType => EventType.OpenAlertMessage;
        public string Titulo { get; }
        public string Conteudo { get; }
        public string Link { get; }
    }

    /// <summary>
    /// This payload does not implement IEventMessage, so it cannot be published alone and travels
    /// inside TrayNotifyErrorEventMessage.
    /// </summary>
    public class TrayNotifyErrorEventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationType NotificationType { get; set; }
    }

    public class TrayNotifyErrorEventMessage : IEventMessage
    {
        public EventType EventType => EventType.TrayNotification;
        public TrayNotifyErrorEventArgs EventArgs { get; set; }
    }

    /// <summary>
    /// Shares EventType.TrayNotification with TrayNotifyErrorEventMessage; a subscriber tells the
    /// two apart by class, because the bus delivers by type.
    /// </summary>
    public class TrayErrorStateChangedEventMessage : IEventMessage
    {
        public EventType EventType => EventType.TrayNotification;
        public bool HasError { get; set; }
    }
}
