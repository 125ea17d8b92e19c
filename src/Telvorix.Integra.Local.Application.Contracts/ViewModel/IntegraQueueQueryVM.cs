/*
 * Query input that names a single queue by QueueName.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class IntegraQueueQueryVM
    {
        public string QueueName { get; set; }
    }
}
