/*
 * Query input holding a single string, Prefix, for a queue info lookup.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class IntegraQueueInfoQueryVM
    {
        public string Prefix { get; set; }
    }
}
