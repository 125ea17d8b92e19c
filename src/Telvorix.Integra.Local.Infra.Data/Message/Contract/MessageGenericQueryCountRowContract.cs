/*
 * One row of that result; Value holds its integer.
 */
namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessageGenericQueryCountRowContract
    {
        public int Value { get; set; }
    }
}
