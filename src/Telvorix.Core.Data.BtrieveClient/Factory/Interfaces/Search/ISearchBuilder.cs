/*
 * Terminal step of the read chain, inherited by IWhereBuilder and IAndSyntaxBuilder, so results
 * can be fetched with or without conditions. The overloads take an optional Func<TEntity,TEntity>
 * complement and an optional top count. GetAsync returns IEnumerable rather than a Task, so it
 * cannot be awaited.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Search
{
    public interface ISearchBuilder<TEntity> where TEntity : class, new()
    {

        IEnumerable<TEntity> GetAsync();

        IEnumerable<TEntity> GetAsync(Func<TEntity, TEntity> complement);

        IEnumerable<TEntity> GetAsync(Func<TEntity, TEntity> complement, Int32 top);

        IEnumerable<TEntity> GetAsync(Int32 top);

        IEnumerable<TEntity> Get();

        IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement);

        IEnumerable<TEntity> Get(Func<TEntity, TEntity> complement, Int32 top);

        IEnumerable<TEntity> Get(Int32 top);
    }
}
