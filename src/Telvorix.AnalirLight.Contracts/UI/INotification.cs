/*
 * Contract for handling a single incoming event message.
 */
using System.Windows;

namespace Telvorix.AnalirLight.Contracts.UI
{
    public interface INotification
    {
        void Handle(IEventMessage eventMessage);
    }
}
