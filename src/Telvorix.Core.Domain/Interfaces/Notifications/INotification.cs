namespace Telvorix.Core.Domain.Interfaces.Notifications
{
    /// <summary>
    /// Marker of the messages that notification handlers receive.
    /// </summary>
    public interface INotification
    {
    }
}
