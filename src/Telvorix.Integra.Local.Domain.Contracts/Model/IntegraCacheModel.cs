/*
 * Base for cached entries; each subclass supplies its own fixed or derived Id.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public abstract class IntegraCacheModel
    {
        public abstract string Id { get; }
    }
}
