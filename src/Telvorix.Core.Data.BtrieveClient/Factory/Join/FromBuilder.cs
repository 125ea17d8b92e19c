/*
 * Entry point of the join chain. From records the source member of TEntity through the AtBuilder
 * this class owns and returns that AtBuilder, so a join reads From, then At, then Math.
 * WithOptions sends the join options down to the EqualsBuilder and returns this.
 */
using System;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using System.Linq.Expressions;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Join
{
    public class FromBuilder<TEntity, TProperty> : IFromBuilder<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {
        private readonly AtBuilder<TEntity, TProperty> _atBuilder;
        public FromBuilder(ManagerFileBuilder fileBuilder,
                           BtrManager manager,
                           Func<IEntitiesBuilder, System.Collections.Generic.IEnumerable<TProperty>> recover,
                           Action<string, Func<object, string, object>> addOrUpdate)
        {
            _atBuilder = new AtBuilder<TEntity, TProperty>(fileBuilder, manager, recover, addOrUpdate);
        }

        public IAtBuilder<TEntity, TProperty> From(Expression<Func<TEntity, object>> fromParam) => _atBuilder.WithFrom(fromParam);

        public FromBuilder<TEntity, TProperty> WithOptions(BtrOptions options)
        {
            _atBuilder.WithOptions(options);
            return this;
        }
                
    }
}
