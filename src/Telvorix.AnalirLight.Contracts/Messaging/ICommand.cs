/*
 * Minimal command contract: every command carries an integer Id.
 */
namespace Telvorix.AnalirLight.Contracts.Messaging
{
    public interface ICommand
    {
        int Id { get; set; }
    }
}
