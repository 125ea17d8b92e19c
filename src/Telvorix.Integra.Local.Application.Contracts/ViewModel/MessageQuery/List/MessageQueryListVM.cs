/*
 * Message list query: the generic query closed over the three list-specific types.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List
{
    public class MessageQueryListVM : MessageQueryVM<MessageQueryListIndexDefVM, MessageQueryListPropertyIndexDefVM, MessageQueryListPropertyVM>
    {

    }
}
