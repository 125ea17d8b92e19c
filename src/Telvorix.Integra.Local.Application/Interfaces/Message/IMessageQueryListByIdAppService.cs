/*
 * Synchronous query that returns MessageVM items for a MessageQueryListByIdVM as a plain sequence
 * rather than a paginated result.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Interfaces.Message
{
    public interface IMessageQueryListByIdAppService
    {
         IEnumerable<MessageVM> Query(MessageQueryListByIdVM query);
    }
}
