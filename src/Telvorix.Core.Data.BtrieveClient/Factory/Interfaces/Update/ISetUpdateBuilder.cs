/*
 * OnSet picks the TEntity member to change and hands off to IEvenUpdateBuilder for its value.
 */
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update
{
    public interface ISetUpdateBuilder<TEntity> where TEntity : class, new()
    {
        IEvenUpdateBuilder<TEntity> OnSet(Expression<Func<TEntity, object>> prop);
    }
}
