/*
 * Kinds of application events, from user and tray notifications to window, overlay, file-watcher
 * and alert actions, numbered implicitly from zero.
 */
namespace Telvorix.AnalirLight.Contracts
{
    public enum EventType
    {
        AccessViolation,
        UserNotification,
        TrayNotification,
        PortalServiceDown,
        UserContextRefreshNotification,
        OpenQueueWindow,
        CloseApplication,
        Desconectar,
        ChangeHeightWidth,
        ToggleOverlay,
        NoFileSelected,
        OpenAboutUs,
        FileWatcherNotification,
        TrayDataRefreshNotification,
        OpenAlertMessage
    }
}
