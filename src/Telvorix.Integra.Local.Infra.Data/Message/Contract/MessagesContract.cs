/*
 * Query result made only of rows, each wrapping a message domain model, with no total or offset.
 */
using System.Collections.Generic;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessagesContract
    {
        public IEnumerable<MessagesRowContract> Rows { get; set; }
    }
}
