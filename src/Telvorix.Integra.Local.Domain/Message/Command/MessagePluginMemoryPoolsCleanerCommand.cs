/*
 * Bus command with no data beyond what MessageCommand provides.
 */
namespace Telvorix.Integra.Local.Domain.Message.Command
{
    public class MessagePluginMemoryPoolsCleanerCommand : MessageCommand
    {
    }
}
