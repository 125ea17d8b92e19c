/*
 * Payload for DomainEvents.QueueDatabaseCreated, naming the created queue database.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model.Infra
{
    public class QueueDatabaseCreatedEventModel
    {
        public string Database { get; set; }
    }
}
