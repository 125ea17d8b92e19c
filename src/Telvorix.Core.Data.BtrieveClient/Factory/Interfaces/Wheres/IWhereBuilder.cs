/*
 * Returned by ISelectBuilder.Select. The inherited Get or GetAsync can fetch at once, or Where
 * adds the first condition and moves to IAndSyntaxBuilder. Only the first overload takes a
 * Condition.
 */
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Search;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres
{
    public interface IWhereBuilder<TEntity> : ISearchBuilder<TEntity> where TEntity : class, new()
    {
        IAndSyntaxBuilder<TEntity> Where(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value, FieldDefinition definition, Condition condition);

        IAndSyntaxBuilder<TEntity> Where(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value, FieldDefinition definition);

        IAndSyntaxBuilder<TEntity> Where(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value);
    }
}
