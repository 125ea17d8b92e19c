/*
 * Entry step of the TEntity/TProperty chain: From takes an expression over TEntity and returns an
 * IAtBuilder from the Update namespace.
 */
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface IFromBuilder<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {
        IAtBuilder<TEntity, TProperty> From(Expression<Func<TEntity, Object>> fromParam);
    }
}
