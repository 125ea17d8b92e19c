/*
 * Hub of the update chain. Through inheritance, OnSet followed by Even returns here so set clauses
 * can repeat, and Execute can run the update without conditions. Where moves on to
 * IAndUpdateBuilder, from which OnSet can no longer be reached.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update
{
    public interface IWhereUpdateBuilder<TEntity> : ISetUpdateBuilder<TEntity>, IExecuteUpdateBuilder where TEntity : class, new()
    {
        IAndUpdateBuilder<TEntity> Where(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value, FieldDefinition definition, Condition condition);

        IAndUpdateBuilder<TEntity> Where(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value, FieldDefinition definition);

        IAndUpdateBuilder<TEntity> Where(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value);
    }
}
