/*
 * Contract that sends a query and returns its result synchronously.
 */
namespace Telvorix.Core.Domain.Interfaces.Queries
{
    public interface IBusQueryHandler
    {
        TResult SendQuery<TQuery, TResult>(TQuery query);
    }
}
