/*
 * A row of the grouped result, wrapping its value object.
 */
namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessageGenericQueryGroupRowContract
    {
        public MessageGenericQueryGroupValueContract Value { get; set; }
    }
}
