/*
 * Full view of one stored message: id and revision, direction and attempt count, and routing ids
 * with names. It also holds the plugin, grouper, timestamps, properties, queue state and result.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageVM
    {
        public Guid Id { get; set; }
        public string Rev { get; set; }
        public string Direction { get; set; }
        public int TryNumber { get; set; }
        public Guid Protocol { get; set; }
        public Guid System { get; set; }
        public string SystemName { get; set; }
        public Guid Type { get; set; }
        /// <summary>
        /// Identificação do plugin que deverá ser executado
        /// </summary>
        public string Plugin { get; set; }
        public string Grouper { get; set; }
        public Guid SourceSystem { get; set; }
        public string SourceSystemName { get; set; }
        public DateTime CreationDateTime { get; set; }
        public DateTime ReceivingDateTime { get; set; }
        /// <summary>
        /// Nullable, unlike the creation and receiving times. QueuedDateTime is not nullable, so it
        /// holds DateTime.MinValue when unset, even if Queued is false.
        /// </summary>
        public DateTime? DeliveryDateTime { get; set; }
        public object Properties { get; set; }
        public bool Queued { get; set; }
        public DateTime QueuedDateTime { get; set; }
        public MessageResultVM Result { get; set; }
    }
}
