/*
 * Step of a fluent chain in which At (over a TEntity member) and IMathBuilder.Math (over a
 * TProperty member) alternate until Build returns a BtrManager.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using System;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Interfaces
{
    public interface IEqualsBuilder<TEntity, TProperty> where TEntity : class , new() where TProperty : class , new ()
    {
        IMathBuilder<TEntity,TProperty> At(Expression<Func<TEntity, Object>> source);

        BtrManager Build();
    }
}
