/*
 * Filtered list query that returns MessageVM items wrapped in a PaginatedResultVM, synchronously
 * rather than as a task.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessageQueryListFilterAppService
    {
        PaginatedResultVM<MessageVM> Query(MessageQueryListVM query);
    }
}
