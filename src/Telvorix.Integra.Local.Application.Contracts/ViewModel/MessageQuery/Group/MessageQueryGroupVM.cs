/*
 * The generic message query closed over the three group-specific types, adding no members.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.Group
{
    public class MessageQueryGroupVM : MessageQueryVM<MessageQueryGroupIndexDefVM, MessageQueryGroupPropertyIndexDefVM, MessageQueryGroupPropertyVM>
    {
    }
}
