/*
 * Index definition for list queries; it inherits systems and types and adds nothing.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List
{
    public class MessageQueryListIndexDefVM : MessageQueryIndexDefVM
    {

    }
}
