/*
 * One step of the fluent join chain: At takes an expression selecting a member of TEntity and
 * returns the next builder.
 */
using Telvorix.Core.Data.BtrieveClient.Config;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface IAtBuilder<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {
        IMathBuilder<TEntity, TProperty> At(Expression<Func<TEntity, object>> atParam);
    }
}
