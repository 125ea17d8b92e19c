/*
 * Names one message property to filter on, with an untyped default value.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery
{
    public class MessageQueryPropertyIndexDefVM
    {
        public string PropertyName { get; set; }
        public object DefaultValue { get; set; }
    }
}
