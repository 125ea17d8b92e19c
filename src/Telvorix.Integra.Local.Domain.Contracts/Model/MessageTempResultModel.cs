/*
 * Temporary record holding one message's result: timing, delivery time if any, retry permission,
 * success and text messages.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageTempResultModel : MessageTempBaseModel
    {
        public static readonly string ContentTypeValue = "result";

        /// <summary>
        /// Assigns a fresh Id and ContentType result on creation; deserialization or callers may
        /// overwrite both.
        /// </summary>
        public MessageTempResultModel()
        {
            this.Id = Guid.NewGuid();
            this.ContentType = MessageTempResultModel.ContentTypeValue;
        }

        public string Database { get; set; }

        public Guid MessageId { get; set; }

        public DateTime ResultDateTime { get; set; }

        public DateTime? DeliveryDateTime { get; set; }

        public bool CanRetry { get; set; }

        public bool Success { get; set; }

        public IEnumerable<string> Messages { get; set; }
    }
}
