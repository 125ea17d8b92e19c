/*
 * Start of the read chain: Select can name the file and list the TEntity members to fetch, then
 * hands off to IWhereBuilder.
 */
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface ISelectBuilder<TEntity> where TEntity : class, new()
    {
        IWhereBuilder<TEntity> Select();

        IWhereBuilder<TEntity> Select(String fileName);

        IWhereBuilder<TEntity> Select(String fileName, params Expression<Func<TEntity, Object>>[] properties);
    }
}
