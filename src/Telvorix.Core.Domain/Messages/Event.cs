/*
 * Base for events: a message that is also an INotification and records its local creation time
 * through DateTime.Now.
 */
using System;
using Telvorix.Core.Domain.Interfaces.Notifications;

namespace Telvorix.Core.Domain.Messages
{
    public abstract class Event : Message, INotification
    {
        public DateTime Timestamp { get; private set; }

        protected Event()
        {
            Timestamp = DateTime.Now;
        }
    }
}
