/*
 * Payload for DomainEvents.MessageDatabaseCreated, naming the created database.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model.Infra
{
    public class MessageDatabaseCreatedEventModel
    {
        public string Database { get; set; }
    }
}
