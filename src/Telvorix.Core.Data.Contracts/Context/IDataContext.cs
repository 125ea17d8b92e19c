/*
 * Typed read side over a query: raw rows as name–value pairs, materialised entities, and Include
 * to register related properties, returning the context for chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.Contracts.Context
{
    public interface IDataContext<TEntity> : IDisposable
    {
        IEnumerable<IEnumerable<KeyValuePair<string, object>>> KeyValue(string query);
        IEnumerable<TEntity> Read(string query);
        IDataContext<TEntity> Include<TProperty>(Expression<Func<TEntity, TProperty>> expression);
    }
}
