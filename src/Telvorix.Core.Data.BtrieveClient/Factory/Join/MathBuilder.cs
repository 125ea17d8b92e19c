/*
 * Middle link of the join chain: it owns the EqualsBuilder and forwards the source members and
 * options to it. Math names the TProperty member that the join compares against. Passing that
 * member on to EqualsBuilder.WithMath publishes the join through the addOrUpdate callback.
 */
using System;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Join
{
    public class MathBuilder<TEntity, TProperty> : IMathBuilder<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {        
        private readonly EqualsBuilder<TEntity, TProperty> _equalsBuilder;

        public MathBuilder(ManagerFileBuilder fileBuilder, 
                           AtBuilder<TEntity, TProperty> fromBuilder,
                           BtrManager manager,
                           Func<IEntitiesBuilder, System.Collections.Generic.IEnumerable<TProperty>> recover,
                           Action<string, Func<object, string, object>> addOrUpdate)
        {            
            _equalsBuilder = new EqualsBuilder<TEntity, TProperty>(fileBuilder, fromBuilder, manager, recover, addOrUpdate);
        }

        /// <summary>
        /// Without an explicit definition, the compared field is treated as
        /// FieldDefinition.LString.
        /// </summary>
        public IEqualsBuilder<TEntity, TProperty> Math(Expression<Func<TProperty, object>> math)
            => Math(math, FieldDefinition.LString);
        

        /// <summary>
        /// Returns the EqualsBuilder, which offers At to start another pair or Build to return the
        /// manager.
        /// </summary>
        public IEqualsBuilder<TEntity, TProperty> Math(Expression<Func<TProperty, object>> math, FieldDefinition definition)
            => _equalsBuilder.WithMath(math, definition);
        

        internal void WithFrom(Expression<Func<TEntity, object>> fromParam) => _equalsBuilder.WithFromParam(fromParam);                

        internal void WithOptions(BtrOptions options) => _equalsBuilder.WithOptions(options);

        /// <summary>
        /// Returns this rather than the EqualsBuilder, so Math must be the next call.
        /// </summary>
        internal IMathBuilder<TEntity, TProperty> WithAt(Expression<Func<TEntity, object>> atParam)
        {
            _equalsBuilder.WithAt(atParam);
            return this;
        }        
    }
}
