/*
 * Starts a fluent query. The constructor prepares a single EntitiesBuilder with the command type
 * and the join and merge dictionaries. Each Select call sets the file name and the chosen fields
 * on that shared builder, then wraps it, together with the result delegate, in a new WhereBuilder.
 * Because the EntitiesBuilder is created only once, successive Select calls on the same instance
 * overwrite its file and field selection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Factory.Selected
{
    public class SelectBuilder<TEntity> : ISelectBuilder<TEntity> where TEntity : class, new()
    {
        private readonly ManagerFileBuilder _fileBuilder;        
        private readonly Func<IEntitiesBuilder, IEnumerable<TEntity>> _builder;
        private readonly IEntitiesBuilder _entitiesBuilder;

        public SelectBuilder(ManagerFileBuilder fileBuilder,
                             Func<IEntitiesBuilder, IEnumerable<TEntity>> builder,
                             BtrCommandType btrCommand,
                             ConcurrentDictionary<string, Func<object, string, object>> join,
                             ConcurrentDictionary<string, BtrMerge> merge)
        {
            _fileBuilder = fileBuilder;
            _builder = builder;
            Merge = merge;
            _entitiesBuilder = EntitiesBuilder.Create(_fileBuilder)
                                                .SetCommandType(btrCommand)
                                                .SetJoin(join)
                                                .SetMerge(merge);            
        }

        public ConcurrentDictionary<string, BtrMerge> Merge { get; }

        /// <summary>
        /// Takes the file name from the file builder's options.
        /// </summary>
        public IWhereBuilder<TEntity> Select() => Select(_fileBuilder.Options.FileName);        

        /// <summary>
        /// Passing null for the params array sends the call to the branch that selects every field
        /// mapped from TEntity.
        /// </summary>
        public IWhereBuilder<TEntity> Select(string fileName) => this.Select(fileName, null);        

        public IWhereBuilder<TEntity> Select(string fileName, params Expression<Func<TEntity, object>>[] properties)
        {
            // The file name is set first, because the field lookup below reads
            // _entitiesBuilder.File.
            _entitiesBuilder.SetFileName(fileName);
            IEnumerable<BtrField> selected;

            // An empty properties array is not null, so it goes to the expression overload rather
            // than to the all-fields overload.
            if (properties != null)
                selected = _fileBuilder.Selected(_entitiesBuilder.File, properties);
            else
                selected = _fileBuilder.Selected<TEntity>(_entitiesBuilder.File);

            _entitiesBuilder.SetSelected(selected);

            return new WhereBuilder<TEntity>(_builder,
                                             _entitiesBuilder);
        }
        
    }

}
