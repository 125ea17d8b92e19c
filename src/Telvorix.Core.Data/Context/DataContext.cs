/*
 * Turns query rows into entities by reflection. Read runs the query through MakeFactory.Run, and
 * Create builds one object per row. Create caches, for each type, a Mapping built from the
 * parameterless constructor and a case-insensitive map of settable properties. Include registers
 * extra properties that Create fills from the same row; for collection properties, Joining adds
 * one item per row. ToType converts raw column values and is also used by MakeFactory.Execute.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Telvorix.Core.Data.Contracts.Composition;
using Telvorix.Core.Data.Contracts.Context;
using Telvorix.Core.Data.Factories;

namespace Telvorix.Core.Data.Context
{
    /// <summary>
    /// Lê as linhas de uma consulta em entidades: colunas ligadas às propriedades pelo nome (sem diferenciar maiúsculas),
    /// colunas sem propriedade ignoradas; um tipo simples (string, int…) recebe a primeira coluna.
    /// </summary>
    public class DataContext<TEntity> : IDataContext<TEntity>
    {
        /// <summary>
        /// Static in a generic class, so there is one cache per closed DataContext&lt;TEntity&gt;,
        /// keyed by each type built (the entity or an included type); GetOrAdd may run the factory
        /// twice under contention, but only one entry is kept.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Tuple<Mapping, Dictionary<string, PropertyInfo>>> Mappings =
            new ConcurrentDictionary<Type, Tuple<Mapping, Dictionary<string, PropertyInfo>>>();

        private readonly MakeFactory _make;
        /// <summary>
        /// Registered properties stay for the life of this context, so every later Read fills them
        /// too.
        /// </summary>
        private readonly List<PropertyInfo> _includes = new List<PropertyInfo>();

        public DataContext(MakeFactory make)
        {
            _make = make;
        }

        /// <summary>
        /// Passes through to the factory, returning raw column name and value pairs with no
        /// property mapping.
        /// </summary>
        public IEnumerable<IEnumerable<KeyValuePair<string, object>>> KeyValue(string query) => _make.KeyValue(query);

        /// <summary>
        /// The whole result is buffered in a list before returning, so the reader and any
        /// non-transaction connection are released before the caller enumerates.
        /// </summary>
        public IEnumerable<TEntity> Read(string query) => _make.Run(query, command =>
        {
            var entities = new List<TEntity>();
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    entities.Add((TEntity) Create(typeof(TEntity), reader, true));
            return entities;
        });

        /// <summary>Preenche também a propriedade indicada com as colunas da mesma linha (uma coleção ganha um item por linha).</summary>
        public IDataContext<TEntity> Include<TProperty>(Expression<Func<TEntity, TProperty>> expression)
        {
            // Only a direct property access such as x => x.Address works: any other lambda body
            // fails the MemberExpression cast, and a field fails the PropertyInfo cast.
            _includes.Add((PropertyInfo) ((MemberExpression) expression.Body).Member);
            return this;
        }

        private object Create(Type type, IDataReader reader, bool root)
        {
            // For a simple type only column 0 is read; a null column gives the type's default,
            // e.g. 0 for int or null for string.
            if (IsSimple(type)) return reader.IsDBNull(0) ? Default(type) : ToType(reader.GetValue(0), type);

            // Names that differ only in case (e.g. Code and CODE) keep the first property that
            // reflection returns.
            var mapping = Mappings.GetOrAdd(type, t => Tuple.Create(new Mapping(t, t.GetConstructor(Type.EmptyTypes)),
                t.GetRuntimeProperties().Where(p => p.SetMethod != null)
                 .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                 .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase)));
            var entity = mapping.Item1.Create();

            for (var i = 0; i < reader.FieldCount; i++)
            {
                // Null columns and columns with no matching settable property are skipped, so
                // those properties keep the value the constructor gave them.
                if (reader.IsDBNull(i) || !mapping.Item2.TryGetValue(reader.GetName(i), out var property)) continue;

                // A Nullable<T> property is converted as T, so an int? property accepts a long
                // column value through ToType.
                var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var value = ToType(reader.GetValue(i), propertyType);
                // Enum values are converted to their underlying integer before SetValue, e.g. an
                // int-based enum member with value 2 is passed as int 2.
                mapping.Item1.SetValue(property.Name, propertyType.IsEnum ? Convert.ChangeType(value, Enum.GetUnderlyingType(propertyType)) : value, entity);
            }

            // Includes apply only to the top-level entity; included objects are built with root
            // false, so they get their own columns but no nested includes.
            if (root)
                foreach (var include in _includes)
                {
                    // A generic IEnumerable type counts as a collection and supplies its first
                    // generic argument as the item type, e.g. List<Phone> gives Phone.
                    var item = include.PropertyType.IsGenericType && include.PropertyType != typeof(string) &&
                               typeof(System.Collections.IEnumerable).IsAssignableFrom(include.PropertyType)
                        ? include.PropertyType.GetGenericArguments()[0]
                        : null;
                    if (item == null)
                    {
                        // A single included object is filled from the same row, so a column whose
                        // name matches properties in both types fills both.
                        include.SetValue(entity, Create(include.PropertyType, reader, false));
                        continue;
                    }
                    // Join is generic on the item type, so it is closed over that type at run time
                    // and invoked with the property name, the entity and the item built from this
                    // row.
                    typeof(DataContext<TEntity>).GetMethod(nameof(Join), BindingFlags.NonPublic | BindingFlags.Static)
                        .MakeGenericMethod(item).Invoke(null, new[] { include.Name, entity, Create(item, reader, false) });
                }

            return entity;
        }

        /// <summary>
        /// The lambda given to Joining sets a named property on a TItem by reflection.
        /// </summary>
        private static void Join<TItem>(string name, object entity, object item) =>
            new Joining().WithLoad<TEntity, TItem>(name, (i, n, v) => typeof(TItem).GetProperty(n).SetValue(i, v)).SetValue(entity, item);

        private static bool IsSimple(Type type)
        {
            // Nullable wrappers are unwrapped first, so int? and DateTime? count as simple; Guid
            // and other structs do not, and go through property mapping.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
        }

        /// <summary>
        /// Value types get their zero value from Activator; reference types get null.
        /// </summary>
        private static object Default(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        /// <summary>Converte o valor lido: '1'/'0' em bool, texto em data ou enum, números entre si.</summary>
        public static object ToType(object value, Type type)
        {
            if (value == null || value is DBNull) return Default(type);

            type = Nullable.GetUnderlyingType(type) ?? type;
            // A value that is already of the target type is returned without conversion.
            if (type.IsInstanceOfType(value)) return value;

            if (value is string text)
            {
                // After trimming, '1' or 'true' in any case gives true; any other text, including
                // '0' and empty, gives false.
                if (type == typeof(bool)) return text.Trim() == "1" || text.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
                // Parsed with the invariant culture; text that is not a date throws
                // FormatException.
                if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
                // Enum names match ignoring case, and numeric text such as '2' also parses.
                if (type.IsEnum) return Enum.Parse(type, text.Trim(), true);
            }

            // Any other value goes through Convert.ChangeType with the invariant culture, e.g.
            // long 5 to int 5 or text '3.5' to decimal 3.5; an out-of-range number throws
            // OverflowException.
            return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Clears the shared factory's parameters, so they are gone for any later use of the same
        /// MakeFactory.
        /// </summary>
        public void Dispose() => _make.Dispose();
    }
}
