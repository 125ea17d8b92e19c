/*
 * Fills a property of an entity with the records of another Btrieve file that match one of the
 * entity's values. The With methods set the other file's fields and options, the reader, the
 * property to fill (At), the source property (From), and the matched field with its definition
 * (Math). Target wraps Fill as the delegate the map builder runs for each entity. Fill reads the
 * other file with a single equality condition through the reader and stores either the whole list
 * or its first record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Factory;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    /// <summary>
    /// Join de uma entidade com os registros de outro arquivo: o valor da propriedade From da entidade é
    /// procurado no campo Math do outro arquivo e o resultado vai para a propriedade At (lista ou o primeiro).
    /// </summary>
    public class BtrJoin<TEntity, TProperty> where TEntity : class, new() where TProperty : class, new()
    {
        private readonly ManagerFileBuilder _fileBuilder;
        private BtrFile _file;
        private BtrOptions _options;
        private Func<IEntitiesBuilder, IEnumerable<TProperty>> _recover;
        private string _at, _from, _math;
        private FieldDefinition _definition;

        public BtrJoin(ManagerFileBuilder fileBuilder) => _fileBuilder = fileBuilder;

        /// <summary>
        /// The file-name argument is ignored, and anything that is not a TEntity passes through
        /// unchanged.
        /// </summary>
        public Func<object, string, object> Target => (entity, fileName) => entity is TEntity target ? Fill(target) : entity;

        public BtrJoin<TEntity, TProperty> WithField(BtrFile file)
        {
            _file = file;
            return this;
        }

        public BtrJoin<TEntity, TProperty> WithOptions(BtrOptions options)
        {
            _options = options;
            return this;
        }

        public BtrJoin<TEntity, TProperty> WithRecover(Func<IEntitiesBuilder, IEnumerable<TProperty>> recover)
        {
            _recover = recover;
            return this;
        }

        public BtrJoin<TEntity, TProperty> WithAt(Expression<Func<TEntity, object>> at)
        {
            _at = at.GetMemberName();
            return this;
        }

        public BtrJoin<TEntity, TProperty> WithFromParam(Expression<Func<TEntity, object>> from)
        {
            _from = from.GetMemberName();
            return this;
        }

        public BtrJoin<TEntity, TProperty> WithMath(Expression<Func<TProperty, object>> math, FieldDefinition definition)
        {
            _math = math.GetMemberName();
            _definition = definition;
            return this;
        }

        private TEntity Fill(TEntity entity)
        {
            var from = typeof(TEntity).GetProperty(_from ?? string.Empty);
            var at = typeof(TEntity).GetProperty(_at ?? string.Empty);
            var field = _file?.Fields.FirstOrDefault(f => f.Field.Trim() == _math);
            // A missing source or target property, a Math name that matches no trimmed field name,
            // or no reader leaves the entity as it is.
            if (from == null || at == null || field == null || _recover == null)
                return entity;

            // The source value is converted to text and compared for equality in a single
            // condition marked End; the read selects the fields the file builder picks for
            // TProperty.
            var value = from.ConvertValueToString(from.GetValue(entity));
            var builder = EntitiesBuilder.Create(_fileBuilder)
                .SetFileName(_options.FileName)
                .SetTemplate(_options.Template)
                .SetPathName(_options.Path)
                .SetSelected(_fileBuilder.Selected<TProperty>(_file))
                .SetCondition(new[] { field.Where(BtrOperator.Igual, value, _definition, Condition.End) });
            var found = _recover(builder).ToList();

            // An At of a collection type (any IEnumerable except string) gets the whole list; any
            // other type gets the first match, or null when nothing matched.
            at.SetValue(entity, typeof(IEnumerable).IsAssignableFrom(at.PropertyType) && at.PropertyType != typeof(string) ? (object)found : found.FirstOrDefault());
            return entity;
        }
    }
}
