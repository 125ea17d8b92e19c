/*
 * Pairs a message to update with result fields: optional result and delivery times, retry
 * permission, success and text messages.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageUpdateResultModel
    {
        public MessageModel MessageToUpdate { get; set; }

        public DateTime? ResultDateTime { get; set; }

        public DateTime? DeliveryDateTime { get; set; }

        public bool CanRetry { get; set; }

        public bool Success { get; set; }

        public IEnumerable<string> Messages { get; set; }
    }
}
