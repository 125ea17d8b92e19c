/*
 * Describes one error: the affected property, its message and a custom state string.
 */
namespace Telvorix.AnalirLight.Contracts.Core
{
    public class ErrorMessage
    {
        public string PropertyName { get; set; }
        public string Message { get; set; }
        public string CustomState { get; set; }
    }
}
