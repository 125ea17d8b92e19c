/*
 * Pairs a database notification command with a payload whose type the caller chooses.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Infra
{
    public class DatabaseNotificationCommandArgs<TArgs>
    {
        public DatabaseNotificationCommand Command { get; set; }
        public TArgs Args { get; set; }
    }
}
