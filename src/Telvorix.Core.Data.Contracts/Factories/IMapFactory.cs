/*
 * Registers entity types and related properties for mapping, then creates instances, sets single
 * properties by name, and fills an entity from a column lookup through Complement.
 */
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.Contracts.Factories
{
    public interface IMapFactory : IDisposable
    {
        void Include<TEntity>();
        void Include(Type type);
        void Include<TEntity, TProperty>(Expression<Func<TEntity, TProperty>> expression);
        void SetValue<TEntity>(TEntity entity, string name, object value);
        TEntity Create<TEntity>();
        object Create(Type type);
        void Complement<TEntity>(TEntity entity, Func<string, object> getValue);
    }
}
