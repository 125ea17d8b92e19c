/*
 * Provides typed and text-query access to Btrieve-style record files through one manager object.
 * Each operation resolves a file layout from the file builder, using the configured template when
 * there is one. It then fetches a connection from the context manager under the key
 * "path/fileName", runs a command on it and passes the connection back through SetContext. Typed
 * save, update and remove turn entities into fixed-width record strings through the layout's
 * fields. Selects and joins go through builder objects that call back into BuilderEntities. Merge
 * and Join store settings in shared dictionaries that every later SelectBuilder receives, and
 * UseKeys/UseExtender set the read mode those builders get.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Contratcts;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Factory;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Update;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres;
using Telvorix.Core.Data.BtrieveClient.Factory.Join;
using Telvorix.Core.Data.BtrieveClient.Factory.Selected;
using Telvorix.Core.Data.BtrieveClient.Factory.Update;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient
{
    /// <summary>
    /// The constructor is private, so instances come only from the static Initialize methods. One
    /// instance keeps its merge and join registrations, read mode and default file name across
    /// calls.
    /// </summary>
    public sealed class BtrManager : IBtrManager
    {
        /// <summary>
        /// Merge settings keyed by file name are passed by reference to each SelectBuilder. A later
        /// Merge for the same name replaces the earlier entry, and Clear empties the dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, BtrMerge> _merge;
        private readonly ManagerFileBuilder _fileBuilder;
        /// <summary>
        /// Join callbacks are keyed by file name and registered through the callback that Join
        /// gives to FromBuilder. A later registration for the same name replaces the earlier one.
        /// </summary>
        private readonly ConcurrentDictionary<string, Func<object,string, object>> _join;
        private readonly BtrOptions _options;
        private readonly IContextManager _contextManager;
        private readonly IBtrMapBuilder _mapBuilder;
        /// <summary>
        /// This read mode is handed to each new SelectBuilder when it is created. Switching it with
        /// UseKeys/UseExtender only affects selects started after the switch.
        /// </summary>
        private BtrCommandType _btrCommandType;

        /// <summary>
        /// Compares only the properties whose names equal the trimmed names of the fields at the
        /// given positions, using object.Equals on the values. The file is looked up by its own
        /// name, not the template. An unknown file gives false, and an empty positions list
        /// compares nothing and gives true. Example: positions {1,3} with fields "CODE " at 1 and
        /// "NAME" at 3 compares the CODE and NAME properties.
        /// </summary>
        public bool IsEquals<TEntity>(string fileName, TEntity old, TEntity entity, params int[] positions) where TEntity : class, new()
        {
            var file = _fileBuilder.Filter(fileName);
            if (file == null)
                return false;

            var type = typeof(TEntity);
            return
                    !file.Fields
                        .Join(positions, f => f.Position, p => p, (f, p) => new { f, p })
                        .Join(
                            type.GetProperties(), a => a.f.Field.Trim(), t => t.Name, (a, t) => t)
                        .Any(t => !Equals(t.GetValue(old), t.GetValue(entity))
                    );
        }

        /// <summary>
        /// Runs the read that SelectBuilder and FromBuilder execute, using the builder's key, key
        /// number, top count, command type and data-buffer factory. Recover is registered as the
        /// map builder's way to re-read a single entity. SetContext runs only through the callback
        /// given to Map, so when the connection goes back depends on the map builder.
        /// </summary>
        private IEnumerable<TEntity> BuilderEntities<TEntity>(IEntitiesBuilder builder)
            where TEntity : class, new()
        {
            builder.Build();
            var path = builder.CreatePath();
            var context = GetContext(path, builder.File);
            var collection = context.CreateCommand(builder.Key, builder.KeyNumber, builder.Top,
                    builder.CommandType, builder.CreateDataBuffer).
                    ExecuteReader(builder.CommandType);
                        
            return _mapBuilder.SetRecover((b, e) => Recover(b, e))
                    .Map<TEntity>(collection, builder, () => SetContext(path, context));
        }

        /// <summary>
        /// Re-reads one entity by key and maps the result onto the entity instance it is given.
        /// </summary>
        private TEntity Recover<TEntity>(IEntitiesBuilder builder, TEntity entity)
            where TEntity : class, new()
        {
            builder.Build();
            
            var file = builder.File;
            // SetCommandType changes the builder itself, so both CreatePath and the later
            // ExecuteReader(builder.CommandType) use plain Get.
            var path = builder.SetCommandType(BtrCommandType.Get).CreatePath();
            var context = GetContext(path, file);
            var collection = context.CreateCommand(builder.Key, builder.KeyNumber, builder.Top)
                                .ExecuteReader(builder.CommandType);
            
            return _mapBuilder.Map<TEntity>(collection, builder, entity, () => SetContext(path, context));            
        }

        /// <summary>
        /// Runs the same read as BuilderEntities but maps only record keys. Delete and both Update
        /// paths use it to find the records that match the builder's conditions.
        /// </summary>
        private IEnumerable<string> GetKeys(IEntitiesBuilder builder)
        {
            builder.Build();
            var path = builder.CreatePath();
            var context = GetContext(path, builder.File);            
            var collection = context.CreateCommand(builder.Key, 
                                                    builder.KeyNumber,
                                                    builder.Top,
                                                    builder.CommandType, 
                                                    builder.CreateDataBuffer
                                ).ExecuteReader(
                                    builder.CommandType);

            return _mapBuilder.MapKeys(collection, () => SetContext(path, context));

        }

        public IBtrManager CreateIfNotExists()
        {
            return CreateIfNotExists(_options.FileName);
        }



        /// <summary>
        /// A null or empty name returns at once and leaves the default file unchanged. A missing
        /// file is created from the template's layout, or from the layout of its own name, with
        /// that layout's buffer size, page size, key count and keys.
        /// </summary>
        public IBtrManager CreateIfNotExists(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return this;

            // Paths are always joined with "/", the same separator that CreatePath-free callers
            // below use in "path/fileName".
            var infoFile = new FileInfo($"{_options.Path}/{fileName}");
            if (!infoFile.Exists)
            {
                var template = _options.Template ?? fileName;

                var btrFile = _fileBuilder.Filter(template);
                var keys = btrFile.GetKeys();
                var context = (ContextManager) _contextManager;

                // This passes false as the third argument, where the private GetContext helper
                // passes true.
                var idx = context.GetContext(infoFile.FullName, btrFile, false);
                idx.CreateBtrFile(infoFile, btrFile.BufferSize, btrFile.PageSize, btrFile.NumberKeys, keys.ToArray());
                context.SetContext(infoFile.FullName, idx);
            }

            // This runs whether or not a file was created, which makes fileName the target of
            // every overload that takes no file name.
            _options.FileName = fileName;
            return this;
        }

        public void Remove<TEntity>(IEnumerable<TEntity> entities) where TEntity : class, new()
        {
            Remove(entities, 0);
        }

        public void Remove<TEntity>(IEnumerable<TEntity> entities, short keyNumber)
            where TEntity : class, new()
        {
            Remove(_options.FileName, _options.Path, entities, keyNumber);
        }

        public void Remove<TEntity>(string fileName, IEnumerable<TEntity> entities, short keyNumber)
            where TEntity : class, new()
        {
            Remove(fileName, _options.Path, entities, keyNumber);
        }

        /// <summary>
        /// Each entity's key string comes from GetKey, using the field/property pairs for the
        /// chosen key number. The layout comes from the template when one is set.
        /// </summary>
        public void Remove<TEntity>(string fileName, string path, IEnumerable<TEntity> entities, short keyNumber) 
            where TEntity : class, new()
        {
            var file = Filter(fileName);
            var keys = file.GetKeys<TEntity>(keyNumber);
            var btrKeyFull = $"{path}/{fileName}";
            var context = GetContext(btrKeyFull, file);

            BtrContext.Remove(context, entities, e => GetKey(e, keys), keyNumber);
            SetContext(btrKeyFull, context);
        }

        /// <summary>
        /// Parses a text query and runs reads through Reader. A file named in the query resolves to
        /// the template layout when a template is configured.
        /// </summary>
        public DataTable ExecuteReader(string query, params string[] parameters)
        {
            var entitiesBuilder = EntitiesBuilder.Create(_fileBuilder)
                .SetPathName(_options.Path)
                .SetTemplate(_options.Template);

            return QueryBuilder.Create(query, f => _fileBuilder.Filter(_options.Template ?? f),
                entitiesBuilder, parameters).AddReader(Reader).ExecuteReader();            
        }

        /// <summary>
        /// QueryBuilder picks which of Update, Insert or Delete handles the statement.
        /// </summary>
        public ExecuteResult ExecuteNonQuery(string query, params string[] parameters)
        {
            var entitiesBuilder = EntitiesBuilder.Create(_fileBuilder)
                .SetPathName(_options.Path)
                .SetTemplate(_options.Template);

            return QueryBuilder.Create(query, f => _fileBuilder.Filter(_options.Template ?? f),
                entitiesBuilder, parameters)
                .AddUpdate(Update)
                .AddInsert(Insert)
                .AddRemove(Delete)
                .ExecuteNonQuery();
        }

        /// <summary>
        /// Writes one record built from the field values and reports success as comma-joined
        /// "field:value" pairs using the untrimmed field names, for example "CODE:7,NAME:Ann".
        /// Success is added only after Save returns without throwing.
        /// </summary>
        private ExecuteResult Insert(IEntitiesBuilder builder, IEnumerable<UpdateValue> updateValues)
        {
            builder.Build();
            
            var fullKey = builder.CreatePath();
            var context = GetContext(fullKey, builder.File);
            var result = new UpdateResult(1);
            
            // Save supplies the ushort argument, which is passed on to Convert. Each call yields
            // exactly one record string.
            Func<ushort, IEnumerable<string>> buffer = 
                i => new[] { builder.File.Fields.Convert(updateValues, i) };
            
            try
            {                
                context.CreateCommand(string.Empty, 0, 0).Save(buffer);
            }
            finally
            {
                // In finally, so the connection goes back even when Save throws.
                SetContext(fullKey, context);
            }

            result.AddSuccess(string.Join(",", updateValues.Select(u => $"{u.Field.Field}:{u.Value}").ToArray()));
            
            return result;
        }

        /// <summary>
        /// Deletes every record whose key the conditioned key read returns. The result comes from
        /// the command's Remove.
        /// </summary>
        private ExecuteResult Delete(IEntitiesBuilder builder)
        {
            builder.Build();
            
            var fullKey = builder.CreatePath();
            var context = GetContext(fullKey, builder.File);
            
            // The builder is restricted to what SelectedIndex(0) returns before the key read, so
            // GetKeys reads with that selection.
            var selected = builder.File.SelectedIndex(0);
            var keys = GetKeys(builder.SetSelected(selected)).ToArray();            
            try
            {                
                return context.CreateCommand(string.Empty, 0,0).Remove(keys);
            }
            finally
            {
                SetContext(fullKey, context);
            }                        
        }

        /// <summary>
        /// Rewrites each matched record in place. The callback receives the stored record string
        /// and returns it with each update value spliced in at its field.
        /// </summary>
        private ExecuteResult Update(IEntitiesBuilder builder, IEnumerable<UpdateValue> updateValues)
        {
            builder.Build();

            var fullKey = builder.CreatePath();            
            var context = GetContext(fullKey, builder.File);
            
            var selected = builder.File.SelectedIndex(0);
            var keys = GetKeys(builder.SetSelected(selected)).ToArray();
            // The record length is read before the update so that short buffers can be padded to
            // full size.
            var size = context.SizeBuffer().RecLen;

            try
            {
                var result = context.CreateCommand(string.Empty, 0, 0).Update(keys, buffer =>
                {
                    // This padding keeps the Remove/Insert calls below inside the string when a
                    // stored record is shorter than RecLen.
                    if (buffer.Length < size)                    
                        buffer = buffer.PadRight(size, ' ');                    

                    foreach (var updateValue in updateValues)
                    {
                        string value = null;
                        // A PaddingChar of '\0' means none is set, so a space is used instead.
                        var padChar = updateValue.Field.PaddingChar == 0 ? ' ' : updateValue.Field.PaddingChar;
                        switch (updateValue.Field.Pad)
                        {
                            case PadPosition.Left:
                                value = updateValue.Value.PadLeft(updateValue.Field.Size, padChar);
                                break;
                            default:
                                value = updateValue.Value.PadRight(updateValue.Field.Size, padChar);
                                break;
                        }

                        // PadLeft and PadRight never shorten a string, so values longer than the
                        // field are cut here. Example: "123456" in a size-4 field becomes "1234".
                        if (value.Length > updateValue.Field.Size)
                            value = value.Substring(0, updateValue.Field.Size);

                        // Position is 1-based. Example: Position 5, Size 4, left pad '0' and value
                        // "12" replace indexes 4 to 7 with "0012". The record length is unchanged,
                        // and a later value for an overlapping field overwrites an earlier one.
                        buffer = buffer.Remove(updateValue.Field.Position - 1, updateValue.Field.Size).Insert(updateValue.Field.Position - 1, value);
                    }

                    return buffer;
                });

                return result;
            }
            finally
            {
                SetContext(fullKey, context);
            }            
        }

        /// <summary>
        /// The command is always created as GetExtended with no top limit, while the read itself
        /// receives builder.CommandType. The rows map into a DataTable.
        /// </summary>
        private DataTable Reader(IEntitiesBuilder builder)
        {
            builder.Build();
            var file = builder.File;
            var path = builder.CreatePath();
                       
            var context = GetContext(path, file);
            var collection = context.CreateCommand(builder.Key, builder.KeyNumber, 0, BtrCommandType.GetExtended, builder.CreateDataBuffer)
                .ExecuteReader(builder.CommandType);

            return _mapBuilder.Map(collection, builder, () => SetContext(path, context));
        }

        public void Update<TEntity>(IEnumerable<TEntity> entities) where TEntity : class, new()
        {            
            Update(_options.FileName, entities, 0);
        }

        public void Update<TEntity>(IEnumerable<TEntity> entities, short keyNumber)
            where TEntity : class, new()
        {
            Update(_options.FileName, entities, keyNumber);
        }

        public void Update<TEntity>(string fileName, IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new()
        {
            Update(fileName, _options.Path, entities, keyNumber);
        }

        /// <summary>
        /// Entities are located by their GetKey strings and rewritten with records that Convert
        /// builds from the template layout.
        /// </summary>
        public void Update<TEntity>(string fileName, string path, IEnumerable<TEntity> entities, short keyNumber) where TEntity : class, new()
        {
            var file = Filter(fileName);
            var keys = file.GetKeys<TEntity>(keyNumber);
            var fields = file.Fields;

            var btrKeyFull = $"{path}/{fileName}";            
            var context = GetContext(btrKeyFull, file);
            BtrContext.Update(context, entities, e => GetKey(e, keys), keyNumber, (entity, length) => fields.Convert(entity, length));
            SetContext(btrKeyFull, context);
        }

        /// <summary>
        /// A null array updates nothing. Names are not de-duplicated, so a file listed twice is
        /// updated twice with the same entities.
        /// </summary>
        public void Update<TEntity>(string[] fileNames, string path, IEnumerable<TEntity> entities, short keyNumber)
            where TEntity : class, new()
        {
            if (fileNames == null)
                fileNames = new string[] { };

            foreach (var fileName in fileNames)
                Update(fileName, path, entities, keyNumber);
        }
        
        /// <summary>
        /// The builder is created now, but the lambda runs only when SetUpdateBuilder invokes it.
        /// The same builder instance gets new conditions on every invocation. The splice logic
        /// matches the private Update.
        /// </summary>
        public ISetUpdateBuilder<TEntity> Update<TEntity>(string fileName)
            where TEntity : class, new()
        {
            var builder = EntitiesBuilder.Create(_fileBuilder)
                .SetFileName(fileName)
                .SetTemplate(_options.Template)
                .SetPathName(_options.Path);

            return new SetUpdateBuilder<TEntity>(builder.File, (updateValues, conditions, keyNumber) =>
            {
                // Conditions must be set before Build so that the key read below only matches the
                // filtered records.
                builder.SetCondition(conditions).Build();
                
                var fullKey = builder.CreatePath();
                var context = GetContext(fullKey, builder.File);
                
                var selected = builder.File.SelectedIndex(0);
                var keys = GetKeys(builder.SetSelected(selected)).ToArray();
                var size = context.SizeBuffer().RecLen;

                try
                {
                    var result = context.CreateCommand(string.Empty, 0, 0).Update(keys, buffer =>
                    {
                        if (buffer.Length < size)
                            buffer = buffer.PadRight(size, ' ');


                        foreach (var updateValue in updateValues)
                        {
                            string value = null;
                            var padChar = updateValue.Field.PaddingChar == 0 ? ' ' : updateValue.Field.PaddingChar;
                            switch (updateValue.Field.Pad)
                            {
                                case PadPosition.Left:
                                    value = updateValue.Value.PadLeft(updateValue.Field.Size, padChar);
                                    break;
                                default:
                                    value = updateValue.Value.PadRight(updateValue.Field.Size, padChar);
                                    break;
                            }

                            if (value.Length > updateValue.Field.Size)
                                value = value.Substring(0, updateValue.Field.Size);

                            buffer =
                                buffer.Remove(updateValue.Field.Position - 1, updateValue.Field.Size)
                                    .Insert(updateValue.Field.Position - 1, value);
                        }

                        return buffer;
                    });

                    return result;
                }
                finally
                {
                    SetContext(fullKey, context);
                }
            });
        }

        public ISetUpdateBuilder<TEntity> Update<TEntity>()
            where TEntity : class, new()
        {
            return Update<TEntity>(_options.FileName);
        }

        public void Save<TEntity>(params TEntity[] entities) where TEntity : class, new()
        {            
            Save(new[] { _options.FileName }, entities);
        }

        public void Save<TEntity>(string[] fileName, params TEntity[] entities) where TEntity : class, new()
        {
            Save(fileName, _options.Path, entities);
        }

        public void Save<TEntity>(string fileName, params TEntity[] entities) where TEntity : class, new()
        {
            Save(fileName, _options.Path, entities);
        }

        public void Save<TEntity>(string fileName, string path, params TEntity[] entities) where TEntity : class, new()
        {
            Save(new[] {fileName}, path, entities);
        }

        /// <summary>
        /// A null array saves nothing. Distinct writes each file name once, and each file gets the
        /// same entities converted through its own layout. An exception stops the remaining files,
        /// but finally still passes back the failing file's connection.
        /// </summary>
        public void Save<TEntity>(string[] fileNames, string path, params TEntity[] entities) where TEntity : class, new()
        {
            if (fileNames == null)
                fileNames = new string[] { };

            foreach (var fileName in fileNames.Distinct())
            {
                var file = Filter(fileName);                
                var btrKeyFull = $"{path}/{fileName}";
                var context = GetContext(btrKeyFull, file);
                try
                {
                    BtrContext.Save(context, entities, (entity, length) => file.Fields.Convert(entity, length));
                }
                finally
                {
                    SetContext(btrKeyFull, context);
                }
            }
        }
        
        public IWhereBuilder<TEntity> Select<TEntity>() where TEntity : class, new()
        {
            return Select<TEntity>(_options.FileName);
        }

        /// <summary>
        /// The builder receives the current read mode and the shared merge and join dictionaries,
        /// and it executes through BuilderEntities.
        /// </summary>
        public IWhereBuilder<TEntity> Select<TEntity>(string fileName) where TEntity : class, new()
        {
            return new SelectBuilder<TEntity>(_fileBuilder, BuilderEntities<TEntity>, _btrCommandType, _join, _merge)
                .Select(fileName);
        }

        /// <summary>
        /// The expressions name the properties the select is limited to.
        /// </summary>
        public IWhereBuilder<TEntity> Select<TEntity>(string fileName, params Expression<Func<TEntity, object>>[] properties)
            where TEntity : class, new()
        {
            return new SelectBuilder<TEntity>(_fileBuilder, BuilderEntities<TEntity>, _btrCommandType, _join, _merge)
                .Select(fileName, properties);
        }

        /// <summary>
        /// Selected fields are the layout fields whose trimmed names match the member names in
        /// merge.Selecteds. When nothing matches, this falls back to
        /// fields.Selected&lt;TEntity&gt;(). The layout here is looked up by merge.FileName, while
        /// the stored merge uses the options template.
        /// </summary>
        public IBtrManager Merge<TEntity>(BtrMergeFilter<TEntity> merge) where TEntity : class, new()
        {            
            var fileName = merge.FileName;
            var fields = _fileBuilder.Filter(fileName).Fields;
            var selected = fields.Join(
                merge.Selecteds, f => f.Field.Trim(), p => p.GetMemberName(), (field, _) => field).ToArray();

            if (!selected.Any())
                selected = fields.Selected<TEntity>().ToArray();

            var path = merge.Path ?? _options.Path;
            return Merge(fileName, _options.Template, path, merge.Ons.ToArray(), selected);
        }
        
        public IBtrManager Merge<TEntity>(string fileName, string templateFile, params Expression<Func<TEntity, object>>[] wheres) where TEntity : class, new()
        {
            return Merge(fileName, templateFile, _options.Path, wheres);
        }

        /// <summary>
        /// The selected fields come from the template's layout, or from the file's own layout when
        /// templateFile is null.
        /// </summary>
        public IBtrManager Merge<TEntity>(string fileName, string templateFile, string path, params Expression<Func<TEntity, object>>[] wheres) where TEntity : class, new()
        {
            var template = templateFile ?? fileName;
            var selected = _fileBuilder.Filter(template).Fields.Selected<TEntity>().ToArray();

            return Merge(fileName, templateFile, path, wheres, selected);            
        }
               
        public IBtrManager Merge<TEntity>(string fileName, params Expression<Func<TEntity, object>>[] wheres) where TEntity : class, new()
        {
            return Merge(fileName, _options.Template, wheres);
        }

        /// <summary>
        /// The where fields are the layout fields whose trimmed names match the expressions' member
        /// names, kept in layout order. The entry is stored under fileName, not under the template.
        /// </summary>
        IBtrManager Merge<TEntity>(string fileName, string template,
            string path,
            Expression<Func<TEntity, object>>[] wheres,
            IEnumerable<BtrField> seleted) where TEntity : class, new()
        {
            var fileKey = template ?? fileName;
            var btrFields = _fileBuilder.Filter(fileKey).Fields;

            var btrFiltered =
                btrFields.Join(wheres, f => f.Field.Trim(), p => p.GetMemberName(), (field, _) => field).ToList();
            
            var merge = new BtrMerge
            {
                Selected = seleted,
                Where = btrFiltered,
                Path = path,
                Template = template
                
            };

            _merge.AddOrUpdate(fileName, merge, (key, old) => merge);
            return this;
        }

        public IFromBuilder<TEntity, TProperty> Join<TEntity, TProperty>(string fileName)
            where TEntity : class, new() where TProperty : class, new()
        {
            // The path and config come from the file builder's options, not from _options.
            var options = new BtrOptions {FileName = fileName, Path = _fileBuilder.Options.Path, PathConfig = _fileBuilder.Options.PathConfig};
            return Join<TEntity, TProperty>(options);
        }

        public IFromBuilder<TEntity, TProperty> Join<TEntity, TProperty>(BtrOptions optionsJoin)
            where TEntity : class, new()
            where TProperty : class, new()
        {
            // Each join target reported by FromBuilder is stored in _join under its file name,
            // replacing any earlier one.
            return new FromBuilder<TEntity, TProperty>(_fileBuilder,
                    this, BuilderEntities<TProperty>, (fileName, target) => _join.AddOrUpdate(fileName, target, (key, old) => target))
                    .WithOptions(optionsJoin);
        }

        /// <summary>
        /// The file builder is initialised with the options and pass, the map builder works over
        /// that file builder, and reads start in GetExtended mode.
        /// </summary>
        private BtrManager(BtrOptions options, IContextManager contextManager, string pass)
        {
            _contextManager = contextManager;
            _options = options;
            _merge = new ConcurrentDictionary<string, BtrMerge>();
            _join = new ConcurrentDictionary<string, Func<object, string, object>>();
            _fileBuilder = ManagerFileBuilder.Init(options, pass);
            _mapBuilder = new BtrMapBuilder(_fileBuilder);

            _btrCommandType = BtrCommandType.GetExtended;
        }

        public static IBtrManager Initialize(BtrOptions btrOptions, IContextManager contextManager)
        {
            return Initialize(btrOptions, contextManager, null);
        }
        
        public static BtrManager Initialize(BtrOptions btrOptions, IContextManager contextManager, string pass)
        {                                     
            return new BtrManager(btrOptions, contextManager, pass);
        }

        /// <summary>
        /// With error set to true, any call to this overload is a compile error.
        /// </summary>
        [Obsolete("Usar com a injeção de dependência", true)]
        public static IBtrManager Initialize(BtrOptions btrOptions)
        {
            return Initialize(btrOptions, new ContextManager());
        }

        /// <summary>
        /// Only merge and join registrations are removed. The read mode and default file name stay
        /// as they are.
        /// </summary>
        public void Clear()
        {
            _merge.Clear();
            _join.Clear();
        }

        /// <summary>
        /// Later selects read by key with Get instead of GetExtended.
        /// </summary>
        public IBtrManager UseKeys()
        {
            _btrCommandType = BtrCommandType.Get;
            return this;
        }

        public IBtrManager UseExtender()
        {
            _btrCommandType = BtrCommandType.GetExtended;
            return this;
        }

        /// <summary>
        /// Concatenates the key properties' string values in key order, each cut or right-padded
        /// with spaces to its field size. Example: CODE size 5 giving "42" and NAME size 3 giving
        /// "Maria" produce "42   Mar". A null string result becomes all spaces.
        /// </summary>
        static string GetKey<TEntity>(TEntity entity, IEnumerable<Tuple<BtrField, PropertyInfo>> keys)
            where TEntity : class, new()
        {
            return string.Join(string.Empty, keys
                .Select(key =>
                {
                    var value = key.Item2.ConvertValueToString(key.Item2.GetValue(entity)) ?? string.Empty;
                    if (value.Length > key.Item1.Size)
                        return string.Join(string.Empty, value.Take(key.Item1.Size));

                    return value.PadRight(key.Item1.Size, ' ');
                })
                .ToArray());
        }

        /// <summary>
        /// When a template is set, every file name resolves to the template's layout.
        /// </summary>
        private BtrFile Filter(string fileName)
        {
            return _fileBuilder.Filter(_options.Template ?? fileName);
        }
        /// <summary>
        /// This always passes true as the third argument, unlike CreateIfNotExists, which passes
        /// false.
        /// </summary>
        private IBtrConnection GetContext(string fileName, BtrFile file)
        {
            return ((ContextManager)_contextManager).GetContext(fileName, file, true);
        }

        private void SetContext(string fileName, IBtrConnection context)
        {
            ((ContextManager) _contextManager).SetContext(fileName, context);
        }
       
    }
}
