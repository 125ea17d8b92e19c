/*
 * Holds the state of a join under construction and publishes it through a callback. Configuration
 * arrives in order: WithOptions sets the joined file name and options, WithFromParam and WithAt
 * record the source members, and WithMath records the compared member and then calls Send. Send
 * hands the file name and the join's Target to the addOrUpdate delegate. Each step looks up the
 * BtrJoin for the current file name, creating it on first use, so calls made for the same file
 * build up one BtrJoin.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Join
{
    public class EqualsBuilder<TEntity, TProperty> : IEqualsBuilder<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {
        private readonly ManagerFileBuilder _fileBuilder;
        private readonly IAtBuilder<TEntity, TProperty> _fromBuilder;
        private readonly Action<string, Func<object, string, object>> _addOrUpdate;
        /// <summary>
        /// Keyed by file name, with one BtrJoin per file that this builder has been configured for.
        /// </summary>
        private readonly ConcurrentDictionary<string, BtrJoin<TEntity, TProperty>> _btrJoin;
        private readonly BtrManager _manager;
        private BtrOptions _joinOptions;
        private readonly Func<IEntitiesBuilder, System.Collections.Generic.IEnumerable<TProperty>> _recover;
        private string _fileName;

        public EqualsBuilder(ManagerFileBuilder fileBuilder, 
                             AtBuilder<TEntity, TProperty> fromBuilder,
                             BtrManager manager,
                             Func<IEntitiesBuilder, System.Collections.Generic.IEnumerable<TProperty>> recover,
                             Action<string, Func<object, string, object>> addOrUpdate)
        {
            _fileBuilder = fileBuilder;
            _fromBuilder = fromBuilder;
            _addOrUpdate = addOrUpdate;
            _manager = manager;
            _recover = recover;            
            _btrJoin = new ConcurrentDictionary<string, BtrJoin<TEntity, TProperty>>();
        }

        /// <summary>
        /// Routes back to the AtBuilder, so another At and Math pair can follow a Math call.
        /// </summary>
        public IMathBuilder<TEntity, TProperty> At(Expression<Func<TEntity, object>> source) 
            => _fromBuilder.At(source);
        

        public BtrManager Build()
             => _manager;
        

        internal EqualsBuilder<TEntity, TProperty> WithAt(Expression<Func<TEntity, object>> atParam)
        {
            this.GetBtrJoin().WithAt(atParam);
            return this;
        }

        internal EqualsBuilder<TEntity, TProperty> WithMath(Expression<Func<TProperty, object>> math, FieldDefinition definition)
        {
            this.GetBtrJoin().WithMath(math, definition);
            
            this.Send();            

            return this;
        }

        internal EqualsBuilder<TEntity, TProperty> WithFromParam(Expression<Func<TEntity, object>> fromParam)
        {
            this.GetBtrJoin().WithFromParam(fromParam);
            return this;
        }

        internal EqualsBuilder<TEntity, TProperty> WithOptions(BtrOptions joinOptions)
        {
            // The name and options are stored before GetBtrJoin runs, because that method keys on
            // _fileName and reads _joinOptions.Template.
            _fileName = joinOptions.FileName;
            _joinOptions = joinOptions;
            this
                .GetBtrJoin()
                .WithOptions(joinOptions)
                .WithField(_fileBuilder.Filter(joinOptions.FileName, joinOptions.Template))
                .WithRecover(_recover);
            return this;
        }

        /// <summary>
        /// The update function returns old, so an existing entry is kept and a BtrJoin is added
        /// only when the key is absent. The new BtrJoin and its Filter call are still evaluated on
        /// every call. WithOptions must run first, because until then _joinOptions is null when the
        /// default join is built.
        /// </summary>
        private BtrJoin<TEntity, TProperty> GetBtrJoin() => _btrJoin.AddOrUpdate(_fileName,
                                                                                 new BtrJoin<TEntity, TProperty>(_fileBuilder)
                                                                                 .WithField(_fileBuilder.Filter(_fileName, _joinOptions.Template)),
                                                                                 (k, old) => old);

        /// <summary>
        /// When no callback was supplied, the null-conditional call publishes nothing.
        /// </summary>
        private void Send() => _addOrUpdate?.Invoke(_fileName, this.GetBtrJoin().Target);
    }
}
