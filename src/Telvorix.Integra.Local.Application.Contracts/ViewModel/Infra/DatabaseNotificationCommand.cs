/*
 * Command codes for database notifications, with None as 0. The shorter names on the last line
 * alias the values 128 to 130.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Infra
{
    public enum DatabaseNotificationCommand
    {
        None = 0,
        MessageDatabaseCreatedCommand = 128,
        MessageDatabaseDeletedCommand = 129,
        QueueDatabaseCreatedCommand = 130,
        MessageDatabaseCreated = 128, MessageDatabaseDeleted = 129, QueueDatabaseCreated = 130
    }
}
