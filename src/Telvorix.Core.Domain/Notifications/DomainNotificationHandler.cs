/*
 * Collects DomainNotification events in a FIFO queue as Handle receives them. Reading works in two
 * modes: GetNotifications and GetErrors drain the queue as they are enumerated, while the Peek
 * methods leave it intact. Both error readers go through ReadErrors to turn notifications into
 * error messages, and Dispose clears the queue once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Notifications;
using Telvorix.Core.Domain.ValueObjects;

namespace Telvorix.Core.Domain.Notifications
{
    public class DomainNotificationHandler : INotificationHandler<DomainNotification>
    {

        public DomainNotificationHandler()
        {
            notifications = new Queue<DomainNotification>();
        }

        public IEnumerable<ErrorMessage> GetErrors()
        {
            return ReadErrors(GetNotifications());
        }

        /// <summary>
        /// Lazy: nothing is removed until the sequence is enumerated. Each step dequeues one item,
        /// so stopping early keeps the rest, and a second pass sees only what remains.
        /// </summary>
        public IEnumerable<DomainNotification> GetNotifications()
        {
            while (HasNotifications())
                yield return notifications.Dequeue();
        }

        public IEnumerable<ErrorMessage> PeekErrors()
        {
            return ReadErrors(PeekNotifications());
        }

        /// <summary>
        /// Enumerates the queue without removing anything. Calling Handle during this loop makes
        /// the Queue enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<DomainNotification> PeekNotifications()
        {
            foreach (var notification in notifications)
                yield return notification;
        }

        /// <summary>
        /// A notification with errors yields those errors; one without errors yields a single
        /// ErrorMessage built from Value. For example, ("A","x") yields "x", and a result handler's
        /// LogError on a command with no errors yields an empty message. Any and foreach each
        /// enumerate ErrorMessages, so a lazy Command.Errors runs twice.
        /// </summary>
        private IEnumerable<ErrorMessage> ReadErrors(IEnumerable<DomainNotification> notifications)
        {
            foreach (var notification in notifications)
            {
                if (notification.ErrorMessages.Any())
                {
                    foreach (var errorMessage in notification.ErrorMessages)
                    {
                        yield return errorMessage;
                    }
                    continue;
                }

                yield return new ErrorMessage(notification.Value);
            }

        }

        private readonly Queue<DomainNotification> notifications;

        /// <summary>
        /// Only queues the notification and returns an already completed task.
        /// </summary>
        public Task Handle(DomainNotification notification)
        {
            notifications.Enqueue(notification);
            return Task.FromResult(0);
        }

        public bool HasNotifications()
        {
            return notifications.Any();
        }

        private bool disposedValue = false; // Para detectar redundância de chamadas

        /// <summary>
        /// The disposedValue flag makes repeated calls do nothing, so the queue is cleared on the
        /// first call only.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    notifications.Clear();
                }

                disposedValue = true;
            }
        }

        // Código adicionado para implementar corretamente o padrão descartável.
        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza em Dispose(bool disposing) acima.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
