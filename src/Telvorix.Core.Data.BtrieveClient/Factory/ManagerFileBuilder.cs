/*
 * Loads file descriptions from configuration through an XML serializer and caches them, and caches
 * the fields each entity type maps to within a description. Recover is the single loading point,
 * while Filter decides which name it loads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Helper;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;


namespace Telvorix.Core.Data.BtrieveClient.Factory
{
    public class ManagerFileBuilder
    {
        #region Campos

        /// <summary>
        /// Static and keyed only by name, so every instance shares it whatever its PathConfig.
        /// </summary>
        private static readonly ConcurrentDictionary<string, BtrFile> _fields;
        private readonly ConcurrentDictionary<Tuple<Type, BtrFile>, BtrField[]> _allFields;
        private readonly XmlSerializerHelper _xmlSerializer;

        #endregion

        #region Construtores

        static ManagerFileBuilder()
        {
            if (_fields == null) _fields = new ConcurrentDictionary<string, BtrFile>();
        }

        private ManagerFileBuilder(BtrOptions options) : this(options, null)
        {
        }

        private ManagerFileBuilder(BtrOptions options, string pass)
        {
            Options = options;

            _xmlSerializer = new XmlSerializerHelper(pass);
            _allFields = new ConcurrentDictionary<Tuple<Type, BtrFile>, BtrField[]>();
        }

        public static ManagerFileBuilder Init(BtrOptions options, string pass) => new ManagerFileBuilder(options, pass);

        public BtrOptions Options { get; private set; }

        #endregion

        #region Metodos

        public BtrFile Recover(string fileName)
        {
            // A null read result is cached too, so later calls for that name throw without reading
            // again.
            var file = _fields.GetOrAdd(fileName, key => _xmlSerializer.Read<BtrFile>(Options.PathConfig, key));
            if (file == null) throw new ArgumentNullException(fileName, $"O dicionario '{fileName}' não foi encontrado.");

            return file;
        }


        public BtrFile Filter(string fileName) => Filter(fileName, Options.Template);

        /// <summary>
        /// A non-null template wins, so every file name yields the template's description.
        /// </summary>
        public BtrFile Filter(string fileName, string template) => Recover(template ?? fileName);

        internal BtrField[] Selected<TEntity>(BtrFile file) where TEntity : class, new() =>
            _allFields.GetOrAdd(Tuple.Create(typeof(TEntity), file),
                type => file.Fields.Selected<TEntity>());

        /// <summary>
        /// Only the unfiltered array is cached per entity type and file; the property filter runs
        /// on each call.
        /// </summary>
        internal IEnumerable<BtrField> Selected<TEntity>(BtrFile file,
            IEnumerable<Expression<Func<TEntity, object>>> properties) where TEntity : class, new() => _allFields
            .GetOrAdd(Tuple.Create(typeof(TEntity), file),
                type => file.Fields.Selected<TEntity>()).Filter(properties);

        #endregion
    }
}
