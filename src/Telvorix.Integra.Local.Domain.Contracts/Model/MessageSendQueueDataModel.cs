/*
 * Send queue entry by database, Id and data size; Database here has no fallback name.
 */
using Newtonsoft.Json;
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageSendQueueDataModel
    {
        public string Database { get; set; }

        public Guid Id { get; set; }

        public int DataSize { get; set; }
    }
}
