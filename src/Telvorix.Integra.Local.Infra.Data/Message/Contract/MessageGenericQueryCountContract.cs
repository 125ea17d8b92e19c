/*
 * Query result reduced to rows that each carry one integer Value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessageGenericQueryCountContract
    {
        public IEnumerable<MessageGenericQueryCountRowContract> Rows { get; set; }
    }
}
