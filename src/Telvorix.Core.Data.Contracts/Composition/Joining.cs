/*
 * Describes one named collection property of an entity for joined loading. Load fills a child
 * object from a column lookup, SetValue appends a child to the parent's collection, and WithLoad
 * builds both and returns the same instance for chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telvorix.Core.Data.Contracts.Composition
{
    public class Joining
    {
        public Action<object, Func<string, object>> Load { get; private set; }
        public Action<object, object> SetValue { get; private set; }
        public PropertyInfo Property { get; private set; }
        public Type GenericType { get; private set; }
        public string Name { get; private set; }

        public Joining WithLoad<TEntity, TProperty>(string name, Action<TProperty, string, object> setValue)
        {
            var type = typeof(TEntity);

            // Each property declared on TProperty is looked up by name, and only non-null results
            // reach setValue, so absent or NULL columns leave the child untouched.
            Load = (entity, getValue) =>
            {
                var properties = typeof(TProperty).GetTypeInfo().DeclaredProperties;

                foreach (var property in properties)
                    if (getValue(property.Name) != null)
                        setValue((TProperty) entity, property.Name, getValue(property.Name));
            };

            Name = name;
            Property = typeof(TEntity).GetTypeInfo().GetDeclaredProperty(name);

            SetValue = (entity, value) =>
            {
                var rel = type.GetTypeInfo().GetDeclaredProperty(Name);
                var col = rel.GetValue(entity) as IEnumerable<TProperty>;

                // A null collection becomes a one-item list; otherwise the child is concatenated
                // on and the longer sequence is written back.
                col = col == null
                    ? new List<TProperty> {(TProperty) value}
                    : col.Concat(new[] {(TProperty) value});

                rel.SetValue(entity, col);
            };

            return this;
        }
    }
}
