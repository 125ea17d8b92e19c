/*
 * Front of a chain of join builders in which each one creates the next: AtBuilder creates a
 * MathBuilder, and that creates an EqualsBuilder, so one AtBuilder instance holds exactly one join
 * state. At, WithFrom and WithOptions all forward to the MathBuilder. WithOptions and WithFrom
 * return this so calls can be chained, while At returns the MathBuilder so Math is the next call.
 */
using System;
using System.Collections.Concurrent;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Join
{
    public class AtBuilder<TEntity, TProperty> : IAtBuilder<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {
        private readonly MathBuilder<TEntity, TProperty> _mathBuilder;

        public AtBuilder(ManagerFileBuilder fileBuilder,
                         BtrManager manager,
                         Func<IEntitiesBuilder, System.Collections.Generic.IEnumerable<TProperty>> recover,
                         Action<string, Func<object, string, object>> addOrUpdate)
        {
            // Passes itself so that the EqualsBuilder can send later At calls back to this
            // instance.
            _mathBuilder = new MathBuilder<TEntity, TProperty>(fileBuilder, this, manager, recover, addOrUpdate);
        }

        public IMathBuilder<TEntity, TProperty> At(Expression<Func<TEntity, object>> atParam) => _mathBuilder.WithAt(atParam);

        public IAtBuilder<TEntity, TProperty> WithOptions(BtrOptions options)
        {
            _mathBuilder.WithOptions(options);
            return this;
        }

        internal IAtBuilder<TEntity, TProperty> WithFrom(Expression<Func<TEntity, object>> fromParam)
        {
            _mathBuilder.WithFrom(fromParam);
            return this;
        }                
    }
}
