/*
 * Contract for a disposable collector of one notification type. Handle takes a notification, and
 * the getters return the held ones either as they are or as error messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvorix.Core.Domain.ValueObjects;

namespace Telvorix.Core.Domain.Interfaces.Notifications
{
    public interface INotificationHandler<TNotification> : IDisposable
        where TNotification : INotification
    {
        Task Handle(TNotification notification);

        bool HasNotifications();

        IEnumerable<TNotification> GetNotifications();

        IEnumerable<ErrorMessage> GetErrors();
    }
}
