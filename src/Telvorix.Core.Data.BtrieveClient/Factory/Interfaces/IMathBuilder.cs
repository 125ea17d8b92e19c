/*
 * Counterpart of IEqualsBuilder.At: Math takes a TProperty member and returns to IEqualsBuilder.
 * The second overload also states the field's storage type as a FieldDefinition.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface IMathBuilder<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {
        IEqualsBuilder<TEntity, TProperty> Math(Expression<Func<TProperty, Object>> math);

        IEqualsBuilder<TEntity, TProperty> Math(Expression<Func<TProperty, Object>> math, FieldDefinition definition);
    }
}
