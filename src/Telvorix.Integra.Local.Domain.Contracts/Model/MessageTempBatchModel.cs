/*
 * Temporary record grouping the message Ids of one database.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageTempBatchModel : MessageTempBaseModel
    {
        public static readonly string ContentTypeValue = "batch";

        /// <summary>
        /// Each new instance gets a fresh Id and ContentType batch; both remain settable, so
        /// deserialized values replace them.
        /// </summary>
        public MessageTempBatchModel()
        {
            this.Id = Guid.NewGuid();
            this.ContentType = MessageTempBatchModel.ContentTypeValue;
        }

        public string Database { get; set; }

        public IEnumerable<Guid> MessageIds { get; set; }
    }
}
