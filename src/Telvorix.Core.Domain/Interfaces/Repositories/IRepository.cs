/*
 * Repository contract that adds, updates and removes entities, or fetches one by integer id.
 */
namespace Telvorix.Core.Domain.Interfaces.Repositories
{
    public interface IRepository<TEntity>
    {
        int Add(TEntity entity);
        int Update(TEntity entity);
        int Remove(TEntity entity);
        TEntity GetById(int id);
    }
}
