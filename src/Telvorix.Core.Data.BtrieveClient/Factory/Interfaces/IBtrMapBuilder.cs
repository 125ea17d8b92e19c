/*
 * Turns raw record buffers into a single entity, a sequence of entities, a DataTable or a list of
 * key strings. Each mapping method also takes an Action callback. SetRecover returns the builder
 * so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface IBtrMapBuilder
    {
        TEntity Map<TEntity>(IEnumerable<byte[]> buffers, IEntitiesBuilder entitiesBuilder, TEntity entity, Action put) where TEntity : class, new();
        IEnumerable<TEntity> Map<TEntity>(IEnumerable<byte[]> buffers, IEntitiesBuilder entitiesBuilder, Action put) where TEntity : class, new();
        DataTable Map(IEnumerable<byte[]> buffers, IEntitiesBuilder entitiesBuilder, Action put);
        IBtrMapBuilder SetRecover(Func<IEntitiesBuilder, object, object> builder);
        IEnumerable<string> MapKeys(IEnumerable<byte[]> buffers, Action put);        
    }
}
