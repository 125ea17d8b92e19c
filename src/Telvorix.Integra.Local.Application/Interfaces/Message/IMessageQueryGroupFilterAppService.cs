/*
 * Group query over a MessageQueryGroupVM that returns its items untyped, as a synchronous
 * PaginatedResultVM of object.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.Group;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessageQueryGroupFilterAppService
    {
        PaginatedResultVM<object> Query(MessageQueryGroupVM query);
    }
}
