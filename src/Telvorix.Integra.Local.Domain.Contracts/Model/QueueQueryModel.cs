/*
 * Query input naming one queue by QueueName.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class QueueQueryModel
    {
        public string QueueName { get; set; }
    }
}
