/*
 * Paged query result with total row count, offset, and rows each holding a full message view
 * model.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessageGenericQueryListContract
    {
        public int Total_rows { get; set; }

        public int Offset { get; set; }

        public IEnumerable<MessageGenericQueryListRowContract> Rows { get; set; }
    }
}
