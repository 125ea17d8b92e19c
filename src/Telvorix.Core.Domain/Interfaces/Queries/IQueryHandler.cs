/*
 * Contract for a handler that answers one query type with a result.
 */
namespace Telvorix.Core.Domain.Interfaces.Queries
{
    public interface IQueryHandler<in TQuery, TResult>
    {
        TResult Handle(TQuery query);
    }
}
