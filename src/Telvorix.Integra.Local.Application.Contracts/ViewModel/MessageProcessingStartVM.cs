/*
 * Data captured when a message starts processing: the receiver id and its thread limit, timing,
 * payload size, ids, names and properties, plus result fields.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageProcessingStartVM
    {
        public Guid ServiceReceiverId { get; set; }
        public int ThreadsMax { get; set; }

        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// Nullable, like Success below, so a run that has not finished can leave both unset.
        /// </summary>
        public DateTime? EndDateTime { get; set; }
        public int DataSize { get; set; }
        public Guid Id { get; set; }
        public Guid Protocol { get; set; }
        public string SystemName { get; set; }
        public string Grouper { get; set; }
        public string SourceSystemName { get; set; }
        public object Properties { get; set; }

        public bool? Success { get; set; }
        public IEnumerable<string> Messages { get; set; }
    }
}
