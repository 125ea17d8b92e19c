/*
 * Answers three query types over message documents kept in CouchDB databases that match the
 * repository's database pattern: paged lists, grouped results, and a request to forget which views
 * were already checked. For a list or group query it validates the query, turns the index
 * definition and property paths into a JavaScript map function, hashes that function, and makes
 * sure every matching database holds a design document with that map before reading from it. A
 * dictionary from view name to version hash, guarded by a single lock, records which maps were
 * already ensured, so later queries skip the database round trips. Filters are URL-encoded JSON
 * key arrays appended to the view URL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.Group;
using Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List;
using Telvorix.Integra.Local.Domain.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Integra.Local.Infra.Data.Message.Contract;
using Telvorix.Integra.Local.Infra.Data.Message.ContractResolver;

namespace Telvorix.Integra.Local.Infra.Data.Message {

    public class MessageGenericQueryRepository :
        IQueryHandler<MessageQueryListVM, PaginatedResultVM<MessageVM>>,
        IQueryHandler<MessageQueryGroupVM, PaginatedResultVM<object>>,
        IQueryHandler<MessageGenericQueryMarkCacheForUpdateModel, bool> {

        /// <summary>
        /// JavaScript helper prepended to every generated map function. It returns the configured
        /// default when a key part is undefined or null, so a missing property still yields a
        /// usable element in the emitted key array.
        /// </summary>
        private const string GetkeyValueFunction = "var getKeyValue = function (keyValue, defaultValue)" +
                                                   "{" +
                                                   " if (keyValue === undefined ||" +
                                                   " keyValue === null)" +
                                                   " {" +
                                                   " return defaultValue;" +
                                                   " }" +
                                                   " else" +
                                                   " {" +
                                                   " return keyValue;" +
                                                   " }" +
                                                   "};";

        private readonly ICoucbDBContextMultiDatabaseHelper _couchDBContextMultiDatabaseHelper;
        private readonly IMessageRepository _messageRepository;
        /// <summary>
        /// Used when reading list documents and group values; the count read passes default
        /// settings instead.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings { ContractResolver = MessageSerializeContractResolver.Instance };
        private readonly object _tryCreateViewLock = new object();
        /// <summary>
        /// Maps a view name to the hash of the map last ensured for it. It is keyed by ViewName,
        /// while the design document id comes from the query Id.
        /// </summary>
        private readonly Dictionary<string, string> _tryCreateView = new Dictionary<string, string>();
        /// <summary>
        /// Accepts dotted identifier paths with optional numeric indexes, such as "a.b[0].c", and
        /// rejects spaces, quotes, operators and parentheses. Validated names are inserted verbatim
        /// into the generated JavaScript source.
        /// </summary>
        private static readonly Regex PropertyPathRegex = new Regex(@"^[A-Za-z_$][A-Za-z0-9_$]*(\[[0-9]+\])*(\.[A-Za-z_$][A-Za-z0-9_$]*(\[[0-9]+\])*)*$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public MessageGenericQueryRepository(ICoucbDBContextMultiDatabaseHelper couchDBContext, IMessageRepository messageRepository) {
            _couchDBContextMultiDatabaseHelper = couchDBContext ?? throw new ArgumentNullException(nameof(couchDBContext));
            _messageRepository = messageRepository ?? throw new ArgumentNullException(nameof(messageRepository));
        }

        /// <summary>
        /// Clearing the cache makes the next list or group query for every view name reload the
        /// design documents and compare hashes again. It always returns true.
        /// </summary>
        public bool Handle(MessageGenericQueryMarkCacheForUpdateModel query) {
            lock (_tryCreateViewLock) {
                _tryCreateView.Clear();
                return true;
            }
        }

        /// <summary>
        /// The order matters: database, then view, then count, then read. The counts from
        /// CountMessageQueryListFilter are passed into the page read together with Skip and Take.
        /// </summary>
        public PaginatedResultVM<MessageVM> Handle(MessageQueryListVM query) {
            if (query == null) throw new ArgumentNullException(nameof(query));
            ValidateMessageQueryListFilterVM(query);
            _messageRepository.CreateCurrentDatabaseIfNotExists();
            string viewListVersionHash;
            var viewListFunction = GetViewFunctionForList(query, out viewListVersionHash);
            CreateViewListIfNotExists(query.Id, query.ViewName, query.Version, viewListFunction, viewListVersionHash);
            var filter = BuildFilterForMessageQuery(query);
            var totals = CountMessageQueryListFilter(query, filter);
            // The total is the sum of the per-database counts, e.g. counts {3, 0, 5} give Total 8.
            var total = totals.Sum();
            var result = GetMessageQueryListFilter(query, filter, totals);
            return new PaginatedResultVM<MessageVM> {
                Total = total,
                Data = result,
            };
        }

        /// <summary>
        /// No count query runs for groups, so Total is reported as -1.
        /// </summary>
        public PaginatedResultVM<object> Handle(MessageQueryGroupVM query) {
            if (query == null) throw new ArgumentNullException(nameof(query));
            ValidateMessageQueryGroupFilterVM(query);
            _messageRepository.CreateCurrentDatabaseIfNotExists();
            string viewGroupVersionHash;
            var viewGroupFunction = GetViewFunctionForGroup(query, out viewGroupVersionHash);
            CreateViewGroupIfNotExists(query.Id, query.ViewName, query.Version, viewGroupFunction, viewGroupVersionHash);
            var filter = BuildFilterForMessageQuery(query);
            var result = GetMessageQueryGroupFilter(query, filter);
            return new PaginatedResultVM<object> {
                Total = -1,
                Data = result,
            };
        }

        #region ValidateMessageQueryFilterVM

        /// <summary>
        /// Shared by list and group queries through the generic signature. It requires a
        /// non-default Id, a non-empty ViewName, at least one property, and a valid path for each
        /// property.
        /// </summary>
        private static void ValidateMessageQueryListFilterVM<TIndexDef, TPropertyIndexDef, TPropertiesVM>(MessageQueryVM<TIndexDef, TPropertyIndexDef, TPropertiesVM> query)
            where TIndexDef : MessageQueryIndexDefVM
            where TPropertyIndexDef : MessageQueryPropertyIndexDefVM
            where TPropertiesVM : MessageQueryPropertyVM<TPropertyIndexDef> {
            if (query.Id == default) throw new IntegraException("A propriedade 'Id' não foi informada.", false);
            if (string.IsNullOrEmpty(query.ViewName)) throw new IntegraException("A propriedade 'ViewName' não foi informada.", false);
            if (query.Properties == null || !query.Properties.Any()) throw new IntegraException("A propriedade 'Properties' não foi informada.", false);
            foreach (var property in query.Properties) {
                if (!IsPropertyPath(property.IndexDef.PropertyName)) throw new IntegraException($"A propriedade 'PropertyName' possui um nome inválido: '{property.IndexDef.PropertyName}'.", false);
            }
        }

        private static bool IsPropertyPath(string propertyName) {
            return propertyName != null && PropertyPathRegex.IsMatch(propertyName);
        }

        /// <summary>
        /// On top of the list rules, a group query needs at least one output property, and each one
        /// must be a valid path.
        /// </summary>
        private static void ValidateMessageQueryGroupFilterVM(MessageQueryGroupVM query) {
            ValidateMessageQueryListFilterVM(query);
            if (query.IndexDef.OutputProperties == null || !query.IndexDef.OutputProperties.Any()) throw new IntegraException("A propriedade 'OutputProperties' não foi informada.", false);
            foreach (var outputProperty in query.IndexDef.OutputProperties) {
                if (!IsPropertyPath(outputProperty)) throw new IntegraException($"A propriedade 'OutputProperties' possui um nome inválido: '{outputProperty}'.", false);
            }
        }

        #endregion ValidateMessageQueryFilterVM

        #region BuildFilterForMessageQuery

        /// <summary>
        /// Each StartValue is serialized to JSON, URL-encoded and joined inside brackets, in the
        /// same order as the key emitted by the map. For example, start values "new" and 5 give
        /// key=[%22new%22,5].
        /// </summary>
        private static string BuildFilterForMessageQuery<TIndexDef, TPropertyIndexDef, TPropertiesVM>(MessageQueryVM<TIndexDef, TPropertyIndexDef, TPropertiesVM> query)
            where TIndexDef : MessageQueryIndexDefVM
            where TPropertyIndexDef : MessageQueryPropertyIndexDefVM
            where TPropertiesVM : MessageQueryPropertyVM<TPropertyIndexDef> {
            var values = query.Properties.Select(p => JsonConvert.SerializeObject(p.StartValue)).ToArray();
            var endValues = query.Properties.Select(p => JsonConvert.SerializeObject(p.EndValue)).ToArray();
            var filter = $"[{string.Join(",", values.Select(value => HttpUtility.UrlEncode(value)))}]";
            string queryString;
            if (query.UseInterval) {
                var endFilter = $"[{string.Join(",", endValues.Select(value => HttpUtility.UrlEncode(value)))}]";
                // CouchDB reads descending ranges from the high bound down, so the end values
                // become startkey when OrderDesc is set.
                queryString = query.OrderDesc ? $"startkey={endFilter}&endkey={filter}" : $"startkey={filter}&endkey={endFilter}";
            } else {
                queryString = $"key={filter}";
            }
            return queryString;
        }

        #endregion BuildFilterForMessageQuery

        #region MD5HashForView

        private static string CalcHashForView(string hashVersion, string view) {
            var md5 = string.Empty;
            // Each hash byte becomes two uppercase hex digits, giving a 32-character string. The
            // "v1" prefix is part of the hashed input.
            MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(hashVersion + view)).ToList().ForEach(b => md5 += b.ToString("X2", CultureInfo.InvariantCulture));
            return md5;
        }

        #endregion MD5HashForView

        #region GetViewFromKeyValue

        /// <summary>
        /// Chooses the guard around emit. There is no guard when both System and Type are empty, a
        /// system guard when only Type is empty, and system and type guards otherwise. Ids are
        /// escaped with JavaScriptStringEncode inside single-quoted literals.
        /// </summary>
        private static string GetViewFromKeyValue<TIndexDef, TPropertyIndexDef, TPropertiesVM>(MessageQueryVM<TIndexDef, TPropertyIndexDef, TPropertiesVM> query, string key, string value, out string versionHash)
            where TIndexDef : MessageQueryIndexDefVM
            where TPropertyIndexDef : MessageQueryPropertyIndexDefVM
            where TPropertiesVM : MessageQueryPropertyVM<TPropertyIndexDef> {
            string view;
            var queryIndexSystem = string.Join(" || ", query.IndexDef.Systems.Select(o => $"doc.system==='{HttpUtility.JavaScriptStringEncode(Convert.ToString(o, CultureInfo.InvariantCulture))}'"));
            // An empty Systems list turns the system condition into the literal true.
            if (!query.IndexDef.Systems.Any()) queryIndexSystem = "true";
            else if (query.IndexDef.Systems.Count() > 1) queryIndexSystem = $"({queryIndexSystem})";
            var queryIndexType = string.Join(" || ", query.IndexDef.Types.Select(o => $"doc.type==='{HttpUtility.JavaScriptStringEncode(Convert.ToString(o, CultureInfo.InvariantCulture))}'"));
            if (query.IndexDef.Types.Count() > 1) queryIndexType = $"({queryIndexType})";
            if ((query.IndexDef.System == Guid.Empty) && (query.IndexDef.Type == Guid.Empty))
                view = "function(doc) { " + GetkeyValueFunction + $" emit([{key}],{value}); }}";
            else if (query.IndexDef.Type == Guid.Empty)
                view = "function(doc) { " + GetkeyValueFunction + $" if ({queryIndexSystem}) emit([{key}],{value}); }}";
            else
                view = "function(doc) { " + GetkeyValueFunction + $" if ({queryIndexSystem} && {queryIndexType}) emit([{key}],{value}); }}";

            // This hash is stored in the design document and in the cache, so any change to the
            // generated map text is detected.
            versionHash = CalcHashForView("v1", view);
            return view;
        }

        /// <summary>
        /// List views emit null values; rows are read through the key, include_docs, and the _count
        /// reduce.
        /// </summary>
        private static string GetViewFunctionForList(MessageQueryListVM query, out string versionHash) {
            var key = GetViewListKey(query);
            var value = "null";
            return GetViewFromKeyValue(query, key, value, out versionHash);
        }

        private static string GetViewFunctionForGroup(MessageQueryGroupVM query, out string versionHash) {
            var key = GetViewListKey(query);
            // Each output path becomes a field named after its last segment with indexes removed.
            // For example, "doc.a.b[0]" gives b:doc.a&&doc.a.b[0], and "x.y" gives
            // y:doc.properties.x.y.
            var value = "{" + string.Join(",", query.IndexDef.OutputProperties.Select(p => $"{Regex.Replace(p.Split('.').Last(), @"\[[0-9]+\]", string.Empty)}:{GetKeyPropertyName(p)}")) + "}";
            string view = GetViewFromKeyValue(query, key, value, out versionHash);
            return view;
        }

        private static string GetViewListKey<TIndexDef, TPropertyIndexDef, TPropertiesVM>(MessageQueryVM<TIndexDef, TPropertyIndexDef, TPropertiesVM> query)
            where TIndexDef : MessageQueryIndexDefVM
            where TPropertyIndexDef : MessageQueryPropertyIndexDefVM
            where TPropertiesVM : MessageQueryPropertyVM<TPropertyIndexDef> {
            // Defaults are serialized to JSON so they appear as JavaScript literals, e.g.
            // getKeyValue(doc.properties.status,"new").
            var properties = query.Properties.Select(p => new { PropertyName = GetKeyPropertyName(p.IndexDef.PropertyName), DefaultValue = JsonConvert.SerializeObject(p.IndexDef.DefaultValue) });
            return string.Join(",", properties.Select(p => $"getKeyValue({p.PropertyName},{p.DefaultValue})"));
        }

        private static string GetKeyPropertyName(string propertyName) {
            // Only paths starting with "doc." get the step-by-step guard; other paths are placed
            // under doc.properties unguarded.
            if (propertyName.StartsWith("doc.", StringComparison.InvariantCulture)) return GetKeyPropertyNameFullPathNullCheck(propertyName);
            return $"doc.properties.{propertyName}";
        }

        /// <summary>
        /// Builds a short-circuit chain such as "doc.a&amp;&amp;doc.a.b&amp;&amp;doc.a.b.c" for
        /// "doc.a.b.c". It yields the first falsy step or the final value, and getKeyValue then
        /// replaces undefined or null with the default. Starting at index 1 skips testing "doc"
        /// alone.
        /// </summary>
        private static string GetKeyPropertyNameFullPathNullCheck(string propertyName) {
            var splits = propertyName.Split('.');
            var rexps = new List<string>();
            for (var i = 1; i < splits.Length; i++) {
                rexps.Add(string.Join(".", splits.Take(i + 1)));
            }

            return string.Join("&&", rexps);
        }

        #endregion GetViewFromKeyValue

        #region CountMessageQueryListFilter

        /// <summary>
        /// Uses the L_ design document with reduce=true, so the _count reduce returns row counts
        /// for the same key filter as the page read.
        /// </summary>
        private IEnumerable<int> CountMessageQueryListFilter(MessageQueryListVM query, string filter) {
            var command = string.Format(
                "_design/L_{0}/_view/_default?{1}&reduce=true",
                query.Id,
                filter);
            var args = new CouchDBContextMultiDatabaseHelperGetArgs<MessageGenericQueryCountContract, int> {
                DatabasePattern = _messageRepository.DatabasePattern,                
                Command = command,
                Limit = int.MaxValue,
                OrderDesc = query.OrderDesc,
                JsonSerializerSettings = default,
                ResultSelect = result => result.Rows.Any() ? result.Rows.Select(r => r.Value).ToArray() : new int[1], //Se não encontrar retorna no mínimo um 0
            };
            return _couchDBContextMultiDatabaseHelper.GetAsync(args, _messageRepository.GetCurrentDatabaseName).GetAwaiter().GetResult();
        }

        #endregion CountMessageQueryListFilter

        #region GetMessageQueryListFilter

        /// <summary>
        /// Uses reduce=false with include_docs=true so that rows carry the full message documents,
        /// which are deserialized with the contract resolver settings.
        /// </summary>
        private IEnumerable<MessageVM> GetMessageQueryListFilter(MessageQueryListVM query, string filter, IEnumerable<int> totals) {
            var command = string.Format(
                "_design/L_{0}/_view/_default?{1}&include_docs=true&reduce=false",
                query.Id,
                filter);
            var args = new CouchDBContextMultiDatabaseHelperGetArgs<MessageGenericQueryListContract, MessageVM> {
                DatabasePattern = _messageRepository.DatabasePattern,                
                Command = command,
                Skip = query.Skip,
                Limit = query.Take,
                OrderDesc = query.OrderDesc,
                Totals = totals,
                JsonSerializerSettings = _jsonSerializerSettings,
                ResultSelect = result => result.Rows.Select(r => r.Doc),
            };
            return _couchDBContextMultiDatabaseHelper.GetAsync(args, _messageRepository.GetCurrentDatabaseName).GetAwaiter().GetResult();
        }

        #endregion GetMessageQueryListFilter

        #region GetMessageQueryGroupFilter

        /// <summary>
        /// With group=true, rows are grouped by their full key, and each row's value is the reduced
        /// props object. Only Take is applied; no Skip is passed.
        /// </summary>
        private IEnumerable<dynamic> GetMessageQueryGroupFilter(MessageQueryGroupVM query, string filter) {
            var command = string.Format(
                "_design/G_{0}/_view/_default?{1}&group=true",
                query.Id,
                filter);
            var args = new CouchDBContextMultiDatabaseHelperGetArgs<MessageGenericQueryGroupContract, dynamic> {
                DatabasePattern = _messageRepository.DatabasePattern,                
                Command = command,
                Limit = query.Take,
                OrderDesc = query.OrderDesc,
                JsonSerializerSettings = _jsonSerializerSettings,
                ResultSelect = result => result.Rows.Select(r => r.Value.Props),
            };
            return _couchDBContextMultiDatabaseHelper.GetAsync(args, _messageRepository.GetCurrentDatabaseName).GetAwaiter().GetResult();
        }

        #endregion GetMessageQueryGroupFilter

        #region CreateUpdateViewsIfNotExists

        private bool IsViewCached(string viewName, string viewVersionHash) {
            lock (_tryCreateViewLock) {
                // A cached entry counts only when its hash equals the current map's hash, so a
                // changed map always triggers a recheck.
                return _tryCreateView.TryGetValue(viewName, out var cachedHash) && cachedHash == viewVersionHash;
            }
        }

        private void CreateViewListIfNotExists(Guid id, string viewName, int version, string viewFunction, string viewVersionHash) {
            // Double-checked pattern: the first check avoids the lock on the common path, and the
            // recheck inside the lock stops a thread that waited from redoing work another thread
            // just finished. Creation runs inside the lock, so only one view is ensured at a time.
            if (!IsViewCached(viewName, viewVersionHash)) { //Faz uma verificação rápida antes de prosseguir
                lock (_tryCreateViewLock) {
                    if (!_tryCreateView.ContainsKey(viewName) || _tryCreateView[viewName] != viewVersionHash) { //Faz uma verificação dentro do lock para não repetir umavz que o acesso foi enfileirado
                        CreateViewListIfNotExistsNoLock(id, viewName, version, viewFunction, viewVersionHash);
                    }
                }
            }
        }

        private void CreateViewGroupIfNotExists(Guid id, string viewName, int version, string viewFunction, string viewVersionHash) {
            if (!IsViewCached(viewName, viewVersionHash)) { //Faz uma verificação rápida antes de prosseguir
                lock (_tryCreateViewLock) {
                    if (!_tryCreateView.ContainsKey(viewName) || _tryCreateView[viewName] != viewVersionHash) { //Faz uma verificação dentro do lock para não repetir umavz que o acesso foi enfileirado
                        CreateUpdateViewGroupIfNotExistsNoLock(id, viewName, version, viewFunction, viewVersionHash);
                    }
                }
            }
        }

        /// <summary>
        /// List design documents use the built-in _count reduce, which the count step reads.
        /// </summary>
        private void CreateViewListIfNotExistsNoLock(Guid id, string viewName, int version, string viewFunction, string versionHash) {
            var docId = $"_design/L_{id}";
            var viewFromDatabase = GetViewFromDatabase(docId);
            const string reduceFunction = "_count";
            CreateUpdateViewIfNotExists(
                docId,
                viewName,
                version,
                versionHash,
                viewFunction,
                reduceFunction,
                viewFromDatabase);
        }

        private void CreateUpdateViewGroupIfNotExistsNoLock(Guid id, string viewName, int version, string viewFunction, string versionHash) {
            var docId = $"_design/G_{id}";
            var viewFromDatabase = GetViewFromDatabase(docId);
            // On the first pass, values[0] is a map output object, so it is wrapped as props. On
            // rereduce the values are already wrapped, so the first one's props are kept. The
            // result is one representative output per group key, read back as Value.Props.
            const string reduceFunction = "function(keys, values, rereduce)" +
                                          "{" +
                                          "if (rereduce) {" +
                                          "return { props: values[0].props };" +
                                          "} else {" +
                                          "return { props: values[0] };" +
                                          "}" +
                                          "}";
            CreateUpdateViewIfNotExists(
                docId,
                viewName,
                version,
                versionHash,
                viewFunction,
                reduceFunction,
                viewFromDatabase);
        }

        /// <summary>
        /// For each database, a missing document is posted as new, and a document whose hash
        /// differs is replaced with its current _rev. A document with the same hash is left alone.
        /// The cache is written only after every database has been processed, so an exception
        /// leaves the entry unset and the next query tries again.
        /// </summary>
        private void CreateUpdateViewIfNotExists(string id, string viewName, int version, string versionHash, string viewFunction, string reduceFunction, IEnumerable<CouchDBDatabaseValue<dynamic>> existingViews) {
            foreach (var existingView in existingViews) {
                var doc = new {
                    _id = id,
                    _rev = existingView.Value?._rev,
                    name = viewName,
                    versionHash,
                    version,
                    views = new {
                        _default = new {
                            map = viewFunction,
                            reduce = reduceFunction
                        }
                    }
                };
                var body = JsonConvert.SerializeObject(doc);
                if (existingView.Value == null) {
                    // Removes the "_rev":null pair, together with the comma before it, from the
                    // serialized body when no document exists yet.
                    body = Regex.Replace(body, ",\\s*?\"_rev\"\\s*?:\\s*?((\"[^\"]*?\")|(null))\\s*?", string.Empty);
                    _couchDBContextMultiDatabaseHelper.Context.PostIgnoringConflictAsync(existingView.Database, string.Empty, body).GetAwaiter().GetResult();
                } else if (existingView.Value.versionHash != versionHash) {
                    int oldVersion = (int)existingView.Value.version;
                    // A changed map must come with a higher version. For example, version 2
                    // against a stored version 2 throws instead of overwriting.
                    if (version <= oldVersion) throw new IntegraException($"A estrutura da view '{viewName}' foi alterada porém a versão é inferior ou igual à versão encontrada ({version} <= {oldVersion}).");
                    _couchDBContextMultiDatabaseHelper.Context.PutAsync(existingView.Database, id, body).GetAwaiter().GetResult();
                }
            }
            _tryCreateView[viewName] = versionHash;
        }

        /// <summary>
        /// Reads the design document from every matching database. A null result marks a database
        /// where the document must be created.
        /// </summary>
        private IEnumerable<CouchDBDatabaseValue<dynamic>> GetViewFromDatabase(string id) {
            return _couchDBContextMultiDatabaseHelper.ExecuteOnAllDatabasesAsync(_messageRepository.DatabasePattern, _messageRepository.GetCurrentDatabaseName, (couchDBContext, database) => {
                try {
                    var viewFromDatabase = couchDBContext.GetAsync(database, id).GetAwaiter().GetResult();
                    return viewFromDatabase == null ? null : JsonConvert.DeserializeObject<dynamic>(viewFromDatabase);
                } catch (HttpRequestException ex) {
                    //Insere apenas se não foi encontrado
                    if (ex.Message.Contains("404")) return null; //Neste caso insere novo
                    throw;
                }
            }).GetAwaiter().GetResult();
        }

        #endregion CreateUpdateViewsIfNotExists
    }
}
