/*
 * Continues a read after Where. And or Or each compare a TEntity member with a string value
 * through a BtrOperator, optionally typed by FieldDefinition, and return this interface. The
 * inherited ISearchBuilder lets Get or GetAsync end the chain after any condition.
 */
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Search;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres
{
    public interface IAndSyntaxBuilder<TEntity> : ISearchBuilder<TEntity> where TEntity : class, new()
    {
        IAndSyntaxBuilder<TEntity> And(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value, FieldDefinition definition);

        IAndSyntaxBuilder<TEntity> And(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value);

        IAndSyntaxBuilder<TEntity> Or(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value, FieldDefinition definition);

        IAndSyntaxBuilder<TEntity> Or(Expression<Func<TEntity, Object>> prop, BtrOperator @operator, String value);
    }
}
