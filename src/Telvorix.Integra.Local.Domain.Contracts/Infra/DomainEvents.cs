/*
 * Exposes one shared DomainEvent per notification payload, so publishers and subscribers meet
 * through these static fields. Because DomainEvent keeps its callbacks per payload type, each
 * field here has its own callback list, and any other DomainEvent<T> with the same T would share
 * that list.
 */
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;

namespace Telvorix.Integra.Local.Domain.Contracts.Infra
{
    public static class DomainEvents
    {
        public static readonly DomainEvent<MessageDatabaseCreatedEventModel>
            MessageDatabaseCreated = new DomainEvent<MessageDatabaseCreatedEventModel>();

        public static readonly DomainEvent<MessageDatabaseDeletedEventModel>
            MessageDatabaseDeleted = new DomainEvent<MessageDatabaseDeletedEventModel>();

        public static readonly DomainEvent<QueueDatabaseCreatedEventModel>
            QueueDatabaseCreated = new DomainEvent<QueueDatabaseCreatedEventModel>();

        public static readonly DomainEvent<MessageToSendReceivedEventModel>
            MessageToSendReceived = new DomainEvent<MessageToSendReceivedEventModel>();

        public static readonly DomainEvent<MessageToPluginReceivedEventModel>
            MessageToPluginReceived = new DomainEvent<MessageToPluginReceivedEventModel>();
    }
}
