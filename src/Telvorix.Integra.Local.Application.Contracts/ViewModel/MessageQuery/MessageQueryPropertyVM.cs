/*
 * A filter on one property: its index definition plus untyped start and end values.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery
{
    public class MessageQueryPropertyVM<TPropertyIndexDef> where TPropertyIndexDef : MessageQueryPropertyIndexDefVM
    {
        public TPropertyIndexDef IndexDef { get; set; }
        public object StartValue { get; set; }
        public object EndValue { get; set; }
    }
}
