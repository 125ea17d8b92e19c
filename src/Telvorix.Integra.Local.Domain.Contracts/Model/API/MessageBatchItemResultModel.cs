/*
 * Reports one item's outcome in a batch: its Id, its Protocol, a success flag and an error
 * message.
 */
using System;

using Newtonsoft.Json;

namespace Telvorix.Integra.Local.Domain.Contracts.Model.API
{
    public class MessageBatchItemResultModel
    {
        public Guid Id { get; set; }

        public Guid Protocol { get; set; }

        public bool Success { get; set; }

        public string ErrorMessage { get; set; }
    }
}
