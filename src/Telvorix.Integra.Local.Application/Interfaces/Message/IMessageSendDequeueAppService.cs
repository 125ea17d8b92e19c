/*
 * Declares an asynchronous Execute for a MessageSendDequeueVM that returns no value.
 */
using System.Threading.Tasks;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessageSendDequeueAppService
    {
        Task Execute(MessageSendDequeueVM viewModel);
    }
}
