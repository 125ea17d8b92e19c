/*
 * Paged query result: total row count, starting offset, and rows whose values carry untyped
 * properties.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessageGenericQueryGroupContract
    {
        public int Total_rows { get; set; }

        public int Offset { get; set; }

        public IEnumerable<MessageGenericQueryGroupRowContract> Rows { get; set; }
    }
}
