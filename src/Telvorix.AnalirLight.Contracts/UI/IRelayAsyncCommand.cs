using System.Threading.Tasks;
using System.Windows.Input;

namespace Telvorix.AnalirLight.Contracts.UI
{
    /// <summary>
    /// This is async command interface, we need this async command to support the awaitable async method features.
    /// </summary>
    public interface IRelayAsyncCommand : ICommand
    {
        /// <summary>
        /// Awaitable counterpart of ICommand.Execute, which returns void.
        /// </summary>
        Task ExecuteAsync(object parameter);
    }
}
