/*
 * Contract whose single member flags the queue configuration cache for updating.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{

    public interface IIntegraQueueConfigRepository
    {
        void FlagUpdateCache();
    }
}
