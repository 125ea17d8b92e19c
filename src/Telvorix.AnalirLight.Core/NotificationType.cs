/*
 * Defines five notification kinds, numbered zero to four by declaration order.
 */
namespace Telvorix.AnalirLight.Core
{
    public enum NotificationType
    {
        Info,
        Warning,
        Error,
        OkCancel,
        YesNo
    }
}
