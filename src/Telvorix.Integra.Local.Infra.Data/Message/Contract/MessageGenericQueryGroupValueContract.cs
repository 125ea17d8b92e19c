/*
 * Props is typed object, so its contents keep whatever shape the deserializer gives them.
 */
namespace Telvorix.Integra.Local.Infra.Data.Message.Contract
{
    internal class MessageGenericQueryGroupValueContract
    {
        public object Props { get; set; }
    }
}
