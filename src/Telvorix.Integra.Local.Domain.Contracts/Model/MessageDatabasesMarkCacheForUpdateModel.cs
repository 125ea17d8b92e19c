/*
 * Two flags telling whether a message database was created or deleted.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageDatabasesMarkCacheForUpdateModel
    {
        public bool DatabaseCreated { get; set; }

        public bool DatabaseDeleted { get; set; }
    }
}
