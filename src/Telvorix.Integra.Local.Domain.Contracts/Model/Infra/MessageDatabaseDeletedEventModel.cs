/*
 * Payload for DomainEvents.MessageDatabaseDeleted, listing the removed database names.
 */
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Domain.Contracts.Model.Infra
{
    public class MessageDatabaseDeletedEventModel
    {
        public IEnumerable<string> Databases { get; set; }
    }
}
