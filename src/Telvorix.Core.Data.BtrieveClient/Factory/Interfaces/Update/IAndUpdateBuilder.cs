/*
 * Continues an update after its first Where. Each And or Or adds a condition that compares a
 * TEntity member with a string value through a BtrOperator, optionally typed by a FieldDefinition,
 * and returns the same interface. Because it extends IExecuteUpdateBuilder, Execute can end the
 * chain after any condition.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update
{
    public interface IAndUpdateBuilder<TEntity> : IExecuteUpdateBuilder where TEntity : class, new()
    {
        IAndUpdateBuilder<TEntity> And(System.Linq.Expressions.Expression<Func<TEntity, object>> prop, BtrOperator @operator, String value, FieldDefinition definition);

        IAndUpdateBuilder<TEntity> And(System.Linq.Expressions.Expression<Func<TEntity, object>> prop, BtrOperator @operator, String value);

        IAndUpdateBuilder<TEntity> Or(System.Linq.Expressions.Expression<Func<TEntity, object>> prop, BtrOperator @operator, String value, FieldDefinition definition);

        IAndUpdateBuilder<TEntity> Or(System.Linq.Expressions.Expression<Func<TEntity, object>> prop, BtrOperator @operator, String value);
    }
}
