/*
 * Event that carries a key, a text value and optional error messages. Each instance gets a new
 * Guid when it is constructed.
 */
using System;
using System.Collections.Generic;
using Telvorix.Core.Domain.Messages;
using Telvorix.Core.Domain.ValueObjects;

namespace Telvorix.Core.Domain.Notifications
{
    public class DomainNotification : Event
    {

        /// <summary>
        /// Passes an empty error list, so DomainNotificationHandler falls back to Value and reports
        /// it as one ErrorMessage.
        /// </summary>
        public DomainNotification(string key, string value) : this(key, value, new List<ErrorMessage>())
        { }

        public DomainNotification(string key, string value, IEnumerable<ErrorMessage> errorMessages)
        {
            Id = Guid.NewGuid();
            Key = key;
            Value = value;
            ErrorMessages = errorMessages;
        }

        public Guid Id { get; private set; }

        public string Key { get; private set; }

        public string Value { get; private set; }
        
        public IEnumerable<ErrorMessage> ErrorMessages { get; private set; }

    }
}
