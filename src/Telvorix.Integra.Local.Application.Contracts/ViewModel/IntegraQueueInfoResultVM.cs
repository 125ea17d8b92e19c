/*
 * Names one queue and its item count.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class IntegraQueueInfoResultVM
    {
        public string Name { get; set; }
        public int ItemCount { get; set; }
    }
}
