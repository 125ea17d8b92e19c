/*
 * Declares one parameterless, synchronous Execute method with no result.
 */
namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessagePluginMemoryPoolsCleanerAppService
    {
        void Execute();
    }
}
