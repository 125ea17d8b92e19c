/*
 * Collects everything needed for one Btrieve-style read through chained setters, each storing one
 * value and returning the same instance. That covers file or template name, selected fields,
 * conditions, merges, joins, a record limit and command type. The file description comes from the
 * shared ManagerFileBuilder the first time File is read and is then kept. Build derives the key
 * number and key string from the conditions, and CreateDataBuffer sizes a buffer from the selected
 * fields. A name and the conditions must therefore be set before either is called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;


namespace Telvorix.Core.Data.BtrieveClient.Factory
{
    public class EntitiesBuilder : IEntitiesBuilder
    {
        #region Fields

        private readonly ManagerFileBuilder _fileBuilder;
        private BtrFile _file;
        private IEnumerable<BtrField> _selected;
        /// <summary>
        /// Held as object so one field can keep a Func of any entity type; GetComplement casts it
        /// back.
        /// </summary>
        private object _complement;

        #endregion

        #region Contructores

        private EntitiesBuilder(ManagerFileBuilder fileBuilder) => _fileBuilder = fileBuilder;

        #endregion

        #region Propriedades

        public string FileName { get; private set; }
        public string TemplateName { get; private set; }
        public string PathName { get; private set; }

        public IEnumerable<BtrField> Selected
        {
            // With no selection set, or one reset to null, every field of the resolved file is
            // used.
            get => _selected ?? File.Fields;
            private set => _selected = value;
        }

        public IEnumerable<BtrCondition> Conditions { get; private set; }
        public ConcurrentDictionary<string, BtrMerge> Merges { get; private set; }
        public ConcurrentDictionary<string, Func<object, string, object>> Join { get; private set; }
        public int Top { get; private set; }

        public BtrFile File
        {
            get
            {
                // Filter replaces the name with Options.Template when that is set. The result is
                // cached, so later SetFileName or SetTemplate calls do not change it.
                if (_file == null) _file = _fileBuilder.Filter(TemplateName ?? FileName);

                return _file;
            }
        }

        public short KeyNumber { get; private set; }

        public string Key { get; private set; }
        public bool IsAsync { get; private set; }

        public BtrCommandType CommandType { get; private set; }

        #endregion

        #region Metodos

        /// <summary>
        /// The constructor is private, so this is the only way to obtain a builder.
        /// </summary>
        public static IEntitiesBuilder Create(ManagerFileBuilder fileBuilder) => new EntitiesBuilder(fileBuilder);

        public void Build()
        {
            var host = File;
            // The key number is picked from the conditions against the file's index definitions.
            KeyNumber = Conditions.GetKeyNumber(host.Index);

            // The parts of that key are concatenated with no separator, so parts "A" and "01" give
            // "A01".
            Key = string.Join(string.Empty, Conditions.GetKey(host, KeyNumber).ToArray());
        }

        public BtrDataBuffer CreateDataBuffer(int numberOfRecords)
        {
            // Starts at zero and is filled in by DataBuffer through the ref argument.
            uint recordLength = 0;
            var data = Selected.DataBuffer(Conditions, numberOfRecords, ref recordLength, Top);
            return new BtrDataBuffer(recordLength, data);
        }

        /// <summary>
        /// PathName overrides Options.Path: with PathName null, Options.Path "data" and FileName
        /// "CLIENT.BTR" this gives "data/CLIENT.BTR".
        /// </summary>
        public string CreatePath() => $"{PathName ?? _fileBuilder.Options.Path}/{FileName}";
        /// <summary>
        /// Null when no complement was set or the stored delegate is not a Func of this exact
        /// TEntity.
        /// </summary>
        public Func<TEntity, TEntity> GetComplement<TEntity>() => _complement as Func<TEntity, TEntity>;

        public IEntitiesBuilder SetAsync(bool isAsync)
        {
            IsAsync = isAsync;
            return this;
        }

        public IEntitiesBuilder SetCommandType(BtrCommandType commandType)
        {
            CommandType = commandType;
            return this;
        }

        /// <summary>
        ///     Retorna um complemento para apos obter o resultado com opotunidade para estender o objeto a ser retornado
        /// </summary>
        /// <typeparam name="TEntity">Classe do tipo entidade</typeparam>
        /// <param name="complement">Recebe uma instancia do tipo entidade como retorno</param>
        /// <seealso cref="Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.IEntitiesBuilder" />
        public IEntitiesBuilder SetComplement<TEntity>(Func<TEntity, TEntity> complement) where TEntity : class, new()
        {
            _complement = complement;
            return this;
        }

        public IEntitiesBuilder SetCondition(IEnumerable<BtrCondition> conditions)
        {
            Conditions = conditions;
            return this;
        }

        public IEntitiesBuilder SetFileName(string fileName)
        {
            FileName = fileName;
            return this;
        }

        public IEntitiesBuilder SetJoin(ConcurrentDictionary<string, Func<object, string, object>> join)
        {
            Join = join;
            return this;
        }

        public IEntitiesBuilder SetMerge(ConcurrentDictionary<string, BtrMerge> merge)
        {
            Merges = merge;
            return this;
        }

        public IEntitiesBuilder SetPathName(string pathName)
        {
            PathName = pathName;
            return this;
        }

        public IEntitiesBuilder SetSelected(IEnumerable<BtrField> selected)
        {
            Selected = selected;
            return this;
        }

        public IEntitiesBuilder SetTemplate(string templateName)
        {
            TemplateName = templateName;
            return this;
        }

        public IEntitiesBuilder SetTop(int top)
        {
            Top = top;
            return this;
        }

        #endregion
    }
}
