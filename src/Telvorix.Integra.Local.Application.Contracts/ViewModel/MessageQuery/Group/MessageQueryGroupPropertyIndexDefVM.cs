/*
 * Adds no members; it gives grouped queries a distinct property index type.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.Group
{
    public class MessageQueryGroupPropertyIndexDefVM : MessageQueryPropertyIndexDefVM
    {
    }
}
