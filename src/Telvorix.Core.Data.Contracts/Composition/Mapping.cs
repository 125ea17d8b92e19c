/*
 * Caches, for one entity type, a compiled factory and a compiled setter for each writable
 * property, so rows can be turned into objects without reflection on every assignment. The
 * constructor records each runtime property's type, with Nullable unwrapped, and compiles the
 * setters. SetValue converts a raw value to that type and invokes the setter by name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Telvorix.Core.Data.Contracts.Composition
{
    public class Mapping
    {
        private readonly Func<object[], object> _factory;
        private readonly Dictionary<string, Delegate> _properties;
        private readonly Type _type;
        /// <summary>
        /// Maps property name to target type and includes read-only properties; SetValue ignores
        /// names that are absent here.
        /// </summary>
        private readonly ConcurrentDictionary<string, Type> _props;

        public Mapping(Type type, ConstructorInfo contructorInfo)
        {
            _type = type;

            var arguments = Expression.Parameter(typeof (object[]), "arguments");
            var argumentsParameterTypes = new Expression[contructorInfo.GetParameters().Length];
            var newExpression = Expression.New(contructorInfo, argumentsParameterTypes);
            _factory = Expression.Lambda(newExpression, arguments).Compile() as Func<object[], object>;

            _props = new ConcurrentDictionary<string, Type>();

            // ToDictionary forces the lazy CreateSetter iterator, and that iterator is also what
            // fills _props, so both are complete before the constructor returns.
            _properties = CreateSetter().ToDictionary(k => k.Key, v => v.Value);
        }

        #region Methods

        public TEntity Create<TEntity>()
        {
            return (TEntity) Create();
        }

        public object Create()
        {
            return _factory(null);
        }

        public Delegate GetDelegate(string name)
        {
            if (_properties.ContainsKey(name)) return _properties[name];

            // Unknown or read-only names get a no-op setter, so callers need no existence check.
            return new Action<object, object>((x, y) => { });
        }

        public void SetValue(string name, object value, object entity)
        {
            Type type;

            if (!_props.TryGetValue(name, out type)) return;

            // Enums take the raw number through Enum.ToObject. Other types use Convert.ChangeType
            // with invariant culture, so the string "2.5" becomes 2.5 for a double property
            // whatever the current culture.
            if (type.GetTypeInfo().IsEnum)
                value = Enum.ToObject(type, value);
            else
                value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            GetDelegate(name).DynamicInvoke(entity, value);
        }

        private IEnumerable<KeyValuePair<string, Delegate>> CreateSetter()
        {
            foreach (var prop in _type.GetRuntimeProperties())
            {
                var propertyType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;

                _props.AddOrUpdate(prop.Name, propertyType, (p, o) => propertyType);

                var method = prop.SetMethod;

                if (method == null) continue;

                var instance = Expression.Parameter(_type, "x");
                var value = Expression.Parameter(prop.PropertyType, "y");

                var call = Expression.Call(instance, method, value);

                var setPropertyLambda = Expression.Lambda(call, instance, value);

                yield return new KeyValuePair<string, Delegate>(prop.Name, setPropertyLambda.Compile());
            }
        }

        #endregion
    }
}
