/*
 * Item to send, with protocol, offer, grouping, source system, timestamps, Properties and Data; Id
 * is get-only and set to a fresh Guid per instance, so callers cannot assign it.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageSendItemModel
    {
        public Guid Id { get; } = Guid.NewGuid();

        public Guid Protocol { get; set; }

        public Guid Offer { get; set; }

        public string Grouper { get; set; }

        public Guid SourceSystem { get; set; }

        public DateTime CreationDateTime { get; set; }

        public DateTime? DeliveryDateTime { get; set; }

        public object Properties { get; set; }

        public byte[] Data { get; set; }
    }
}
