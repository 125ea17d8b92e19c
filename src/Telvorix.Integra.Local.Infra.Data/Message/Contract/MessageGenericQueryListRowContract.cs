/*
 * One row of the list result; Doc carries the message view model.
 */
using Telvorix.Integra.Local.Application.Contracts.ViewModel;

namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessageGenericQueryListRowContract
    {
        public MessageVM Doc { get; set; }
    }
}
