/*
 * Implements a message queue on CouchDB, where each queue is a database named with a fixed prefix
 * and each message is a document holding its enqueue date and text. Producers post documents, and
 * the single reader pulls one change at a time from the _changes feed. The feed is narrowed by a
 * design-document filter and resumed from a sequence number kept both in memory and in a
 * "last_seq" document inside the same database. Per-database lock objects and in-process caches
 * record which databases were created and which sequences were loaded, so CouchDB is checked once
 * per database. When a queue has been idle and is drained past a size threshold, it is purged by
 * copying stale items to a "-lost" database, dropping the queue database and recreating it, after
 * which the sequence restarts from zero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Interfaces.Queue;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using static Telvorix.Integra.Local.Domain.Contracts.Infra.DomainEvents;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Model.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    public class IntegraQueueRepository : IIntegraQueueRepository
                                        , IQueueManager
                                        , IQueryHandler<IntegraQueueQueryVM, string>
                                        , IQueryHandler<IntegraQueueInfoQueryVM, IEnumerable<IntegraQueueInfoResultVM>>
                                        , IQueryHandler<QueueDatabaseMarkCacheForUpdateModel, bool>
    {
        /// <summary>
        /// Prepended to every queue name to form the database name, and stripped again when queue
        /// names are reported.
        /// </summary>
        private const string _queuePrefix = "telvorix-integra-queue-";
        private const string _queueFilterId = "_design/QUEUE";
        private const string _queueFilterPath = "QUEUE/queue";
        private const string _queueLastSeqDocId = "last_seq";

        private readonly ICouchDBContext _couchDBContext;
        private readonly IIntegraLogger _logger;
        private readonly IIntegraLogRepository _integraLogRepository;
        /// <summary>
        /// 12 hours expressed as minutes (720): how far before the last processed item's date a
        /// document may be and still count as pending.
        /// </summary>
        private readonly int _queueItemExpirationMinutes = Convert.ToInt32(TimeSpan.FromHours(12).TotalMinutes);
        /// <summary>
        /// Per-database lock objects; the three dictionaries let different databases proceed in
        /// parallel while serializing work on the same one.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _tryCreateDatabaseLock = new ConcurrentDictionary<string, object>();
        private readonly ConcurrentDictionary<string, object> _tryInitializeLastSeqLock = new ConcurrentDictionary<string, object>();
        private readonly ConcurrentDictionary<string, object> _getMessageLastSeqLock = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// Databases already checked and given the design document in this process; guarded by
        /// locking the set itself.
        /// </summary>
        private readonly HashSet<string> _createdDatabase = new HashSet<string>();
        private readonly HashSet<string> _initializedLastSeq = new HashSet<string>();
        /// <summary>
        /// In-memory copy of each database's last consumed change sequence; GetLastSeq requires an
        /// entry, so InitializeLastSeq must run before it.
        /// </summary>
        private readonly Dictionary<string, int> _lastSeq = new Dictionary<string, int>();
        private readonly object _queueInfoQueryLock = new object();
        /// <summary>
        /// When true the database listing may come from the context's cache; reset to false by the
        /// mark-for-update handler so the next info query reloads.
        /// </summary>
        private bool _queueInfoQueryUseCache = true;

        public IntegraQueueRepository(ICouchDBContext couchDBContext
                                    , IIntegraLogger logger
                                    , IIntegraLogRepository integraLogRepository)
        {
            _couchDBContext = couchDBContext ?? throw new ArgumentNullException(nameof(couchDBContext));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _integraLogRepository = integraLogRepository ?? throw new ArgumentNullException(nameof(integraLogRepository));
        }

        public async Task AddMessageAsync(string queueName, string message)
        {
            // The database and design document must exist before posting; a 404 during the post is
            // still retried by the wrapper.
            string dataBase = GetDataBase(queueName);
            CreateDatabaseIfNotExists(dataBase);
            await ExecuteHandlingQueueNotFound(dataBase, async () =>
            {
                // Posting to the database root makes CouchDB assign the document id; the lambda
                // returns a non-null value so only 404 exceptions trigger retries.
                await _couchDBContext.PostAsync(dataBase, string.Empty, JsonConvert.SerializeObject(new
                {
                    date = DateTime.Now,
                    message
                })).ConfigureAwait(false);
                return true;
            }).ConfigureAwait(false);
        }

        public async Task AddMessageBulkAsync(string queueName, IEnumerable<string> messages)
        {
            string dataBase = GetDataBase(queueName);
            CreateDatabaseIfNotExists(dataBase);
            await ExecuteHandlingQueueNotFound(dataBase, async () =>
            {
                // All messages go in one _bulk_docs request, each as its own document with its own
                // date taken during serialization.
                string docsMessages = JsonConvert.SerializeObject(new { docs = messages.Select(message => new { date = DateTime.Now, message }) });
                await _couchDBContext.PostAsync(dataBase, "_bulk_docs", docsMessages).ConfigureAwait(false);
                return true;
            }).ConfigureAwait(false);
        }

        public string Handle(IntegraQueueQueryVM query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            // Blocking wrapper over GetMessageAsync; yields null when the queue has no pending
            // change.
            return GetMessageAsync(query.QueueName).GetAwaiter().GetResult();
        }

        public IEnumerable<IntegraQueueInfoResultVM> Handle(IntegraQueueInfoQueryVM query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            IEnumerable<string> queueDatabases;
            lock (_queueInfoQueryLock)
            {
                // The regex anchors at the full database prefix, so prefix "ord" lists
                // "telvorix-integra-queue-ord..." databases; the cache flag is forced back to true
                // so only the query right after a mark-for-update bypasses the cache.
                queueDatabases = _couchDBContext.GetDatabases(_queueInfoQueryUseCache, $"^{GetDataBase(query.Prefix)}.*", database => true).GetAwaiter().GetResult();
                // Purge dumps live in "<queue>-lost" databases that match the same prefix, so they
                // are dropped from the report.
                queueDatabases = queueDatabases.Where(db => !db.EndsWith("-lost", true, CultureInfo.InvariantCulture));
                _queueInfoQueryUseCache = true;
            }
            List<IntegraQueueInfoResultVM> queueInfos = new List<IntegraQueueInfoResultVM>();
            foreach (string queueDatabase in queueDatabases)
            {
                JObject database = JObject.Parse(_couchDBContext.GetAsync(queueDatabase).GetAwaiter().GetResult());
                // Name strips the prefix plus one optional extra hyphen, so
                // "telvorix-integra-queue-orders" becomes "orders"; ItemCount reads the reduced
                // _count row, and a null response or missing rows gives 0.
                queueInfos.Add(new IntegraQueueInfoResultVM()
                {
                    Name = Regex.Replace((string)database["db_name"], "^" + GetDataBase(string.Empty) + "-?", string.Empty),
                    ItemCount = (int?)JObject.Parse(_couchDBContext.GetAsync(queueDatabase, "_design/QUEUE/_view/_default?reduce=true").GetAwaiter().GetResult() ?? "{}")["rows"]?.FirstOrDefault()?["value"] ?? 0
                });
            }
            return queueInfos;
        }

        public bool Handle(QueueDatabaseMarkCacheForUpdateModel query)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            // Under the same lock as the info query so the flag change cannot be lost between its
            // read and reset.
            lock (_queueInfoQueryLock)
            {
                _queueInfoQueryUseCache = false;
            }
            // Takes the message lock before the initialization lock, the same order
            // RecreateIfEmptyAsync uses; dropping both entries makes the next GetMessageAsync
            // reload the sequence from the last_seq document.
            lock (_getMessageLastSeqLock.GetOrAdd(query.Database, _ => new object()))
            lock (_tryInitializeLastSeqLock.GetOrAdd(query.Database, _ => new object()))
            {
                lock (_initializedLastSeq) { _initializedLastSeq.Remove(query.Database); }
                lock (_lastSeq) { _lastSeq.Remove(query.Database); }
            }
            return true;
        }

        public Task<string> GetMessageAsync(string queueName)
        {
            string dataBase = GetDataBase(queueName);
            CreateDatabaseIfNotExists(dataBase);
            // Must run before GetLastSeq below, which throws if no entry exists for the database.
            InitializeLastSeq(dataBase);
            // One reader per database at a time, so two callers cannot read the same change and
            // both return its message.
            lock (_getMessageLastSeqLock.GetOrAdd(dataBase, _ => new object()))
            {
                // limit=1 returns only the next change after the stored sequence, and the filter
                // hides deleted documents, the design document and the last_seq document, whose
                // own writes also appear in the feed.
                string command = $"_changes?since={GetLastSeq(dataBase)}&limit=1&include_docs=true&filter={_queueFilterPath}";
                string messagesJson = ExecuteHandlingQueueNotFound(dataBase, () => _couchDBContext.GetAsync(dataBase, command)).GetAwaiter().GetResult();
                // Template for the anonymous deserialization; only its shape matters, not its
                // values.
                var json = new { results = new[] { new { seq = 0, doc = new { _id = string.Empty, _rev = string.Empty, date = DateTime.MinValue, message = string.Empty, keep = false } } } };
                var messages = JsonConvert.DeserializeAnonymousType(messagesJson, json);
                if (messages.results.Any())
                {
                    var item = messages.results.FirstOrDefault();
                    // The message is returned even when SetLastSeq reports a sequence reset, but
                    // its document is then kept; documents flagged keep are never deleted and are
                    // passed over only because the sequence advances.
                    if (SetLastSeq(dataBase, item.seq, item.doc.date) && !item.doc.keep)
                    {
                        Delete(dataBase, item.doc._id, item.doc._rev);
                    }
                    return Task.FromResult(item.doc.message);
                }
            }
            return Task.FromResult<string>(null);
        }

        /// <summary>
        /// Cheap unlocked check first, then a repeat under all three per-database locks so no read,
        /// creation or sequence load can run while the database is dropped.
        /// </summary>
        public async Task RecreateIfEmptyAsync(string queueName, int purgeQueuesMinimalMBSize)
        {
            string dataBase = GetDataBase(queueName);
            CreateDatabaseIfNotExists(dataBase);
            DatabaseReadyForRecreationResult recreationDecision = await VerifyDatabaseReadyForRecreation(dataBase, purgeQueuesMinimalMBSize).ConfigureAwait(false);
            if (recreationDecision.Ready)
            {
                lock (_getMessageLastSeqLock.GetOrAdd(dataBase, _ => new object()))
                lock (_tryCreateDatabaseLock.GetOrAdd(dataBase, _ => new object()))
                lock (_tryInitializeLastSeqLock.GetOrAdd(dataBase, _ => new object()))
                {
                    // Repeated because state may have changed while waiting for the locks; the
                    // date is non-null whenever Ready is true.
                    recreationDecision = VerifyDatabaseReadyForRecreation(dataBase, purgeQueuesMinimalMBSize).GetAwaiter().GetResult();
                    if (recreationDecision.Ready)
                    {
                        // Stale items are copied out before the delete, since dropping the
                        // database discards every document.
                        DumpDatabaseQueueLostItemsAsync(dataBase, recreationDecision.LastItemProcessedDate.Value).GetAwaiter().GetResult();
                        _couchDBContext.DeleteDatabaseAsync(dataBase).GetAwaiter().GetResult();
                        // Clearing all three caches forces the next call to recreate the database,
                        // rebuild the design document and start the sequence from a fresh last_seq
                        // document at 0.
                        lock (_createdDatabase) { _createdDatabase.Remove(dataBase); }
                        lock (_initializedLastSeq) { _initializedLastSeq.Remove(dataBase); }
                        lock (_lastSeq) { _lastSeq.Remove(dataBase); }
                        string message = $"A base de dados {dataBase} foi recriada.";
                        _logger.Info(GetType().Name, message);
                        _integraLogRepository.AddAsync(new PurgeLogModel { Databases = new[] { dataBase }, Message = message }).GetAwaiter().GetResult();
                    }
                }
                // Outside the locks; when the second check failed this is a no-op because the
                // database is still cached.
                CreateDatabaseIfNotExists(dataBase);
            }
        }

        private static bool ContainsLocked(HashSet<string> set, string item)
        {
            // Every access to these sets locks on the set instance, matching the Add and Remove
            // calls elsewhere.
            lock (set)
            {
                return set.Contains(item);
            }
        }

        private int GetLastSeq(string dataBase)
        {
            lock (_lastSeq)
            {
                return _lastSeq[dataBase];
            }
        }

        /// <summary>
        /// "orders" becomes "telvorix-integra-queue-orders"; an empty name yields the bare prefix
        /// used in the info query.
        /// </summary>
        private static string GetDataBase(string queueName)
        {
            return _queuePrefix + queueName;
        }

        /// <summary>
        /// The design document's view keys each message by [date] and counts with _count, and its
        /// filter uses the same exclusion rule; the version number is what
        /// CreateOrUpdateQueueFilter compares to detect an outdated design.
        /// </summary>
        private static string GetQueueFilterDefinition(byte version)
        {
            string body = @"!doc._deleted && doc._id !== '_design/QUEUE' && doc._id !== 'last_seq'";
            return JsonConvert.SerializeObject(new
            {
                _id = _queueFilterId,
                language = "javascript",
                version,
                views = new
                {
                    _default = new
                        {
                        map = @"function(doc){if (" + body + " && doc.date) emit([doc.date],null);}",
                        reduce = "_count"
                    }
                },
                filters = new
                {
                    queue = @"function(doc,req){return " + body + ";}"
                }
            });
        }
        /// <summary>
        /// Ready only when every check passes: disk size at least the threshold, a last_seq
        /// document with both a processing time and an item date, more than 5 minutes idle, and no
        /// items at or after the item date minus 12 hours.
        /// </summary>
        private async Task<DatabaseReadyForRecreationResult> VerifyDatabaseReadyForRecreation(string dataBase, int purgeQueuesMinimalMBSize)
        {
            long databaseDiskSize = await GetDatabaseDiskSizeAsync(dataBase).ConfigureAwait(false);
            // Converts megabytes to bytes, e.g. 10 MB gives 10 * 1024 * 1024 = 10,485,760.
            int databaseMinimalDiskSize = purgeQueuesMinimalMBSize * 1024 * 1024;
            if (databaseDiskSize < databaseMinimalDiskSize)
            {
                string message = $"O expurgo da fila {dataBase} foi adiado porque a base de dados não possui o "
                    + $"tamanho mínimo de {purgeQueuesMinimalMBSize.ToString("0.00", CultureInfo.InvariantCulture)} MB "
                    + $"(tamanho atual: {(Convert.ToDouble(databaseDiskSize) / 1024 / 1024).ToString("0.00", CultureInfo.InvariantCulture)} MB).";
                _logger.Debug(GetType().Name, message);
                return new DatabaseReadyForRecreationResult(false, null);
            }
            string currentLastSeqDocJson = _couchDBContext.GetAsync(dataBase, _queueLastSeqDocId).GetAwaiter().GetResult();
            // Reads the dateTime and queueItemDate that SetLastSeq writes; a last_seq document
            // created by initialization lacks them, so they stay at MinValue.
            var currentLastSeqDoc = JsonConvert.DeserializeAnonymousType(currentLastSeqDocJson, new { number = string.Empty, dateTime = DateTime.MinValue, queueItemDate = DateTime.MinValue });
            if (currentLastSeqDoc.dateTime == DateTime.MinValue)
            {
                _logger.Debug(GetType().Name, $"O expurgo da fila {dataBase} foi adiado para aguardar que haja data de último processamento.");
                return new DatabaseReadyForRecreationResult(false, null);
            }
            if (currentLastSeqDoc.queueItemDate == DateTime.MinValue)
            {
                _logger.Debug(GetType().Name, $"O expurgo da fila {dataBase} foi adiado para aguardar que haja data do último item da fila processado.");
                return new DatabaseReadyForRecreationResult(false, null);
            }
            double minutesIdle = DateTime.Now.Subtract(currentLastSeqDoc.dateTime).TotalMinutes;
            // E.g. last processed at 10:00 and now 10:04 gives 4 minutes idle, so the purge waits.
            if (minutesIdle <= 5)
            {
                _logger.Debug(GetType().Name, $"A decisão para expurgo da fila {dataBase} foi adiada porque "
                    + $"o tempo de ociosidade atual é menor que {5} minutos.");
                return new DatabaseReadyForRecreationResult(false, null);
            }
            long queueSize = await GetDatabaseQueueSizeAsync(dataBase, currentLastSeqDoc.queueItemDate).ConfigureAwait(false);
            if (queueSize != 0)
            {
                _logger.Debug(GetType().Name, $"A decisão para expurgo da fila {dataBase} foi adiada porque "
                    + $"existem {queueSize} item(s) aguardando processamento.");
                return new DatabaseReadyForRecreationResult(false, null);
            }
            // The item date is passed on so the dump uses the same cutoff as the size check.
            return new DatabaseReadyForRecreationResult(true, currentLastSeqDoc.queueItemDate);
        }

        private async Task<long> GetDatabaseDiskSizeAsync(string dataBase)
        {
            string getDatabaseResultJson = await _couchDBContext.GetAsync(dataBase, string.Empty).ConfigureAwait(false);
            // Only disk_size is read from the database info response.
            var getDatabaseResult = new { disk_size = long.MaxValue };
            return JsonConvert.DeserializeAnonymousType(getDatabaseResultJson, getDatabaseResult).disk_size;
        }

        private async Task<long> GetDatabaseQueueSizeAsync(string dataBase, DateTime lastProcessedQueueItemDate)
        {
            // E.g. last item dated 10:00 today gives a cutoff of 22:00 yesterday; the ascending
            // view from that key counts documents dated at or after it.
            DateTime date = lastProcessedQueueItemDate.Subtract(TimeSpan.FromMinutes(_queueItemExpirationMinutes));
            string dateKeyJson = $"[{JsonConvert.SerializeObject(date)}]";
            string viewDbNameCommand = "_design/QUEUE/_view/_default"
                                + $"?startkey={dateKeyJson}"
                                + $"&reduce=true";
            string queueSizeResultJson = await _couchDBContext.GetAsync(dataBase, viewDbNameCommand).ConfigureAwait(false);
            var queueSizeResult = new { rows = new[] { new { value = long.MaxValue } } };
            return JsonConvert.DeserializeAnonymousType(queueSizeResultJson, queueSizeResult).rows.FirstOrDefault()?.value ?? 0;
        }

        /// <summary>
        /// With descending=true CouchDB treats startkey as the upper bound, so this reads the
        /// documents dated at or before the cutoff, which the size check did not count and which
        /// the reader left behind.
        /// </summary>
        private async Task DumpDatabaseQueueLostItemsAsync(string dataBase, DateTime lastProcessedQueueItemDate)
        {
            string lostItemsDatabase = dataBase + "-lost";
            DateTime date = lastProcessedQueueItemDate.Subtract(TimeSpan.FromMinutes(_queueItemExpirationMinutes));
            try
            {
                string dateKeyJson = $"[{JsonConvert.SerializeObject(date)}]";
                string viewDbNameCommand = "_design/QUEUE/_view/_default"
                                    + $"?startkey={dateKeyJson}"
                                    + $"&reduce=false"
                                    + $"&descending=true"
                                    + $"&include_docs=true";
                string queueSizeResultJson = await _couchDBContext.GetAsync(dataBase, viewDbNameCommand).ConfigureAwait(false);
                var queueLostItemsResult = new { rows = new[] { new { doc = new { date = DateTime.MinValue, message = string.Empty } } } };
                var queueLostItems = JsonConvert.DeserializeAnonymousType(queueSizeResultJson, queueLostItemsResult);
                // The "-lost" database is only created when there is something to store.
                if (queueLostItems.rows.Length != 0)
                {
                    await _couchDBContext.CreateDatabaseIfNotExistsAsync(lostItemsDatabase).ConfigureAwait(false);
                    // Only date and message are copied, so the documents get new ids in the
                    // "-lost" database.
                    string docsMessages = JsonConvert.SerializeObject(new { docs = queueLostItems.rows.Select(row => row.doc) });
                    await _couchDBContext.PostAsync(lostItemsDatabase, "_bulk_docs", docsMessages).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the recreation still drops the database even
                // if the dump failed.
                _logger.Error(GetType().Name, $"Falha ao gravar itens de fila perdidos na base de dados {lostItemsDatabase}.", ex);
            }
        }

        /// <summary>
        /// Persists the consumed sequence and returns false when it detects the database was purged
        /// and recreated under it, in which case the stored value is adopted instead.
        /// </summary>
        private bool SetLastSeq(string dataBase, int nextLastSeq, DateTime queueItemDate)
        {
            bool notFoundHandled = false;
            // The notification fires only if the first read finds nothing, which marks a missing
            // last_seq document as a reset even if a retry later finds one.
            var doc = JsonConvert.DeserializeAnonymousType(ExecuteHandlingQueueNotFound(dataBase,
                () => _couchDBContext.GetAsync(dataBase, _queueLastSeqDocId),
                () => notFoundHandled = true).GetAwaiter().GetResult(), new { _rev = string.Empty, value = 0 });
            int lastSeq = GetLastSeq(dataBase);
            bool isSequenceLowerThanInternal = nextLastSeq <= lastSeq;
            // E.g. memory 40, stored 0 after recreation, next 41: not lower than memory, but the
            // stored value is behind, so the sequence resets to 0.
            bool isSequenceLowerThanCouch = doc.value < lastSeq && !isSequenceLowerThanInternal;
            if (notFoundHandled || isSequenceLowerThanCouch)
            {
                _logger.Warning(GetType().Name, $"A sequência da fila {dataBase} foi reiniciada devido ao expurgo de dados.");
                lock (_lastSeq) { _lastSeq[dataBase] = doc.value; }
                return false;
            }
            // Includes the current _rev so the PUT updates the existing document; dateTime and
            // queueItemDate feed the purge checks.
            var lastSeqDoc = new { _id = _queueLastSeqDocId, doc._rev, value = nextLastSeq, dateTime = DateTime.Now, queueItemDate = queueItemDate };
            _couchDBContext.PutAsync(dataBase, _queueLastSeqDocId, JsonConvert.SerializeObject(lastSeqDoc)).GetAwaiter().GetResult();
            lock (_lastSeq) { _lastSeq[dataBase] = nextLastSeq; }
            return true;
        }

        private void InitializeLastSeq(string dataBase)
        {
            // Double-checked locking: the unlocked check skips the lock once loaded, and the
            // locked check stops a second thread from loading again.
            if (!ContainsLocked(_initializedLastSeq, dataBase))
            {
                lock (_tryInitializeLastSeqLock.GetOrAdd(dataBase, _ => new object()))
                {
                    if (!ContainsLocked(_initializedLastSeq, dataBase))
                    {
                        InitializeLastSeqNoLock(dataBase);
                        // Marked only after the load succeeds, so a thrown exception leaves it to
                        // be retried on the next call.
                        lock (_initializedLastSeq) { _initializedLastSeq.Add(dataBase); }
                    }
                }
            }
        }

        private void InitializeLastSeqNoLock(string dataBase)
        {
            bool trySetDefault = false;
            try
            {
                string lastSeqDoc = _couchDBContext.GetAsync(dataBase, _queueLastSeqDocId).GetAwaiter().GetResult();
                // Null and a 404 exception both mean the document is missing; any other failure
                // propagates.
                if (lastSeqDoc == null)
                {
                    trySetDefault = true;
                }
                else
                {
                    int value = JsonConvert.DeserializeAnonymousType(lastSeqDoc, new { value = 0 }).value;
                    lock (_lastSeq) { _lastSeq[dataBase] = value; }
                }
            }
            catch (Exception ex)
            {
                if (!ex.Message.Contains("404"))
                {
                    throw;
                }
                trySetDefault = true;
            }
            if (trySetDefault)
            {
                // Conflicts are ignored because another writer may create the document first;
                // memory is set to 0 either way.
                _couchDBContext.PostIgnoringConflictAsync(dataBase, string.Empty, JsonConvert.SerializeObject(new { _id = _queueLastSeqDocId, value = 0 })).GetAwaiter().GetResult();
                lock (_lastSeq) { _lastSeq[dataBase] = 0; }
            }
        }

        private void CreateDatabaseIfNotExists(string dataBase)
        {
            // Same double-checked pattern as InitializeLastSeq, so CouchDB is contacted once per
            // database per process unless the cache entry is removed.
            if (!ContainsLocked(_createdDatabase, dataBase))
            {
                lock (_tryCreateDatabaseLock.GetOrAdd(dataBase, _ => new object()))
                {
                    if (!ContainsLocked(_createdDatabase, dataBase))
                    {
                        _logger.Info(GetType().Name, "Verificando existencia da base de dados " + dataBase + "...");
                        bool created = _couchDBContext.CreateDatabaseIfNotExistsAsync(dataBase).GetAwaiter().GetResult();
                        // Runs even when the database already existed, so older design documents
                        // are upgraded.
                        CreateOrUpdateQueueFilter(dataBase);
                        if (created)
                        {
                            _logger.Info(GetType().Name, "Base de dados '" + dataBase + "' criada.");
                            // The event is raised only when this call actually created the
                            // database.
                            QueueDatabaseCreated.Raise(new QueueDatabaseCreatedEventModel { Database = dataBase });
                        }
                        // Added last, so concurrent callers wait on the lock until the design
                        // document is in place.
                        lock (_createdDatabase) { _createdDatabase.Add(dataBase); }
                    }
                }
            }
        }

        private void CreateOrUpdateQueueFilter(string dataBase)
        {
            string existentFilterDesign = _couchDBContext.GetAsync(dataBase, _queueFilterId).GetAwaiter().GetResult();
            if (existentFilterDesign != null)
            {
                // Matches a "version":2 property with commas on both sides in the raw JSON text;
                // anything else is treated as outdated.
                if (!existentFilterDesign.Contains(string.Format(",\"version\":{0},", (byte)2)))
                {
                    // The revision is taken from the raw text so the existing design can be
                    // deleted, and the new one is then posted rather than updated in place.
                    string rev = Regex.Match(existentFilterDesign, @",\s*?""_rev""\s*?:\s*?""(?<rev>[^""]+?)""\s*?").Groups["rev"].Value;
                    string filterDesignDefinition = GetQueueFilterDefinition(2);
                    _couchDBContext.DeleteAsync(dataBase, _queueFilterId, rev).GetAwaiter().GetResult();
                    _couchDBContext.PostIgnoringConflictAsync(dataBase, string.Empty, filterDesignDefinition).GetAwaiter().GetResult();
                }
            }
            else
            {
                string filterDesignDefinition = GetQueueFilterDefinition(2);
                _couchDBContext.PostIgnoringConflictAsync(dataBase, string.Empty, filterDesignDefinition).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Callers pass the full database name as queueName.
        /// </summary>
        private void Delete(string queueName, string id, string rev)
        {
            _couchDBContext.DeleteAsync(queueName, id, rev).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Makes up to 3 attempts; a null result or an exception whose message contains "404"
        /// counts as not found. Attempt 1 waits 2 seconds, attempt 2 rebuilds the database and
        /// sequence caches, attempt 3 gives up.
        /// </summary>
        private async Task<TResult> ExecuteHandlingQueueNotFound<TResult>(string dataBase, Func<Task<TResult>> action, Action notFoundNotification)
        {
            TResult result = default(TResult);
            bool success = false;
            int tryNumber = 1;
            while (!success && tryNumber <= 3)
            {
                bool notFound;
                try
                {
                    result = await action().ConfigureAwait(false);
                    notFound = result == null;
                    // When not found on the last attempt the IntegraException thrown here is
                    // caught below and rethrown, because its message lacks "404".
                    if (notFound && !await HandleQueueNotFound(dataBase, tryNumber).ConfigureAwait(false))
                    {
                        throw new IntegraException($"Falha ao executar comando na base de dados {dataBase}.");
                    }
                    if (!notFound)
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception without "404" in its message propagates at once with no retry.
                    notFound = ex.Message.Contains("404");
                    if (!notFound || !await HandleQueueNotFound(dataBase, tryNumber).ConfigureAwait(false))
                    {
                        throw;
                    }
                }
                // Only the first attempt's outcome is reported, so callers learn about the initial
                // miss even if a retry later succeeds.
                if (notFound && notFoundNotification != null && tryNumber == 1)
                {
                    notFoundNotification();
                }
                tryNumber += 1;
            }
            // Reached only after a successful attempt, since the third failed attempt always
            // throws.
            return result;
        }

        private Task<TResult> ExecuteHandlingQueueNotFound<TResult>(string dataBase, Func<Task<TResult>> action) => ExecuteHandlingQueueNotFound(dataBase, action, null);

        private async Task<bool> HandleQueueNotFound(string dataBase, int tryNumber)
        {
            bool tryAgain = false;
            if (tryNumber == 1)
            {
                await Task.Delay(2000).ConfigureAwait(false);
                tryAgain = true;
            }
            else if (tryNumber == 2)
            {
                // The cache entries are removed first so the create and initialize calls actually
                // go back to CouchDB instead of returning early.
                lock (_createdDatabase) { _createdDatabase.Remove(dataBase); }
                CreateDatabaseIfNotExists(dataBase);
                lock (_initializedLastSeq) { _initializedLastSeq.Remove(dataBase); }
                InitializeLastSeq(dataBase);
                tryAgain = true;
            }
            return tryAgain;
        }

        /// <summary>
        /// Result of the purge checks; LastItemProcessedDate is set only when Ready is true.
        /// </summary>
        private struct DatabaseReadyForRecreationResult
        {
            public DatabaseReadyForRecreationResult(bool canRecreate, DateTime? lastItemProcessedDate)
            {
                Ready = canRecreate;
                LastItemProcessedDate = lastItemProcessedDate;
            }

            public bool Ready { get; set; }

            public DateTime? LastItemProcessedDate { get; set; }
        }
    }
}
