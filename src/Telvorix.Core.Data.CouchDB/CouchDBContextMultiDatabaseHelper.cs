/*
 * Manages a family of CouchDB databases sharing a name pattern, where a caller-supplied builder
 * yields the current database name and only names sorting ordinally at or before it are
 * considered. Every public operation that spans several databases first calls GetDatabases, which
 * lists matching databases and records, per pattern, a cache flag and the highest name seen.
 * Creating a new database, deleting old ones, and 404 responses during reads clear that flag, so
 * the next listing passes false to the context. On top of that listing the helper deletes the
 * oldest databases, runs an action on each, pages one query across databases with a shared limit
 * and skip, and finds which database holds each id.
 */
namespace Telvorix.Core.Data.CouchDB
{
    using global::System;
    using global::System.Collections.Concurrent;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;

    using Newtonsoft.Json;

    using Telvorix.Core.Data.CouchDB.Contracts;

    /// <summary>
    /// Holds per-pattern state in two concurrent dictionaries, so one instance can serve several
    /// patterns.
    /// </summary>
    public class CouchDBContextMultiDatabaseHelper : ICoucbDBContextMultiDatabaseHelper
    {
        /// <summary>
        /// Per-pattern flag passed to Context.GetDatabases; set to true after a listing made with
        /// false, and cleared by MarkCacheForUpdate, by deletions and by 404 responses in GetAsync.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _useCacheDictionary = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Highest database name from the last listing made with the flag false, per pattern;
        /// compared against the current name to detect a newer database.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _lastDatabaseDictionary = new ConcurrentDictionary<string, string>();

        public CouchDBContextMultiDatabaseHelper(ICouchDBContext context)
        {
            this.Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ICouchDBContext Context { get; private set; }

        /// <summary>
        /// Clears the flag only when it is currently true and reports whether it did; a missing
        /// entry is not created.
        /// </summary>
        public bool MarkCacheForUpdate(string databasePattern)
        {
            if (!this._useCacheDictionary.TryGetValue(databasePattern, out bool cacheIsUpToDate))
            {
                cacheIsUpToDate = false;
            }

            if (cacheIsUpToDate)
            {
                this._useCacheDictionary[databasePattern] = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ensures the current database exists and returns its name with whether it was just
        /// created.
        /// </summary>
        public async Task<CouchDBDatabaseValue<bool>> CreateCurrentDatabaseIfNotExistsAsync(string databasePattern, Func<string> currentDatabaseNameBuilder)
        {
            string currentDatabase = currentDatabaseNameBuilder();
            bool created = await this.Context.CreateDatabaseIfNotExistsAsync(currentDatabase).ConfigureAwait(false);

            if (created)
            {
                // A newly created database is absent from the previous listing, so the flag is
                // cleared.
                this.MarkCacheForUpdate(databasePattern);
                return new CouchDBDatabaseValue<bool>(currentDatabase, true);
            }

            string lastDatabase = this.GetLastDatabaseFromCache(databasePattern);
            // Also true when nothing is cached for the pattern (null), which likewise clears the
            // flag.
            if (currentDatabase != lastDatabase)
            {
                this.MarkCacheForUpdate(databasePattern);
            }

            return new CouchDBDatabaseValue<bool>(currentDatabase, false);
        }

        /// <summary>
        /// Keeps the last databasesToKeepCount names in ascending order and deletes the rest,
        /// returning the deleted names.
        /// </summary>
        public async Task<IEnumerable<string>> DeleteOlderDatabasesAsync(string databasePattern, int databasesToKeepCount, Func<string> currentDatabaseNameBuilder)
        {
            List<string> databasesDeleted = new List<string>();
            IEnumerable<string> databases = (await this.GetDatabases(databasePattern, currentDatabaseNameBuilder).ConfigureAwait(false)).OrderBy(db => db);
            if (databases.Count() > databasesToKeepCount)
            {
                // With five databases and a keep count of two, the first three in ascending order
                // are deleted.
                IEnumerable<string> databasesToDelete = databases.Take(databases.Count() - databasesToKeepCount);
                foreach (string databaseToDelete in databasesToDelete)
                {
                    await this.Context.DeleteDatabaseAsync(databaseToDelete).ConfigureAwait(false);
                    databasesDeleted.Add(databaseToDelete);
                }

                // The indexer read cannot miss here, because GetDatabases always leaves an entry
                // for the pattern, either already present or written by it.
                if (databasesToDelete.Any() && this._useCacheDictionary[databasePattern])
                {
                    this._useCacheDictionary[databasePattern] = false;
                }
            }

            return databasesDeleted;
        }

        public async Task<IEnumerable<CouchDBDatabaseValue<TResult>>> ExecuteOnAllDatabasesAsync<TResult>(
            string databasePattern, Func<string> currentDatabaseNameBuilder, CouchDBDatabaseAction<TResult> action)
        {
            // Descending order runs the action on the highest-named database first; each action is
            // synchronous and gets the shared context.
            IEnumerable<string> databases = (await this.GetDatabases(databasePattern, currentDatabaseNameBuilder).ConfigureAwait(false)).OrderByDescending(db => db);

            var result = new List<CouchDBDatabaseValue<TResult>>();
            foreach (string database in databases)
            {
                result.Add(new CouchDBDatabaseValue<TResult>(database, action(this.Context, database)));
            }

            return result;
        }

        /// <summary>
        /// Runs action; when its exception message contains "404", notFoundAction supplies the
        /// result instead, unless it reports handled as false.
        /// </summary>
        public async Task<TResult> ExecuteHandlingDatabaseNotFound<TResult>(
            Func<Task<TResult>> action,
            CoucbDBContextMultiDatabaseActionHandler<TResult> notFoundAction)
        {
            TResult result;
            Exception actionException = null;
            try
            {
                result = await action().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                actionException = ex;
                if (actionException.Message.Contains("404"))
                {
                    result = await notFoundAction(out bool handled).ConfigureAwait(false);
                    if (!handled)
                    {
                        // A bare throw rethrows the original exception with its stack trace, not
                        // anything from notFoundAction.
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads one query across all databases in sort order, deserializing each response and
        /// concatenating the selected items until Limit is reached.
        /// </summary>
        public async Task<IEnumerable<TOutput>> GetAsync<TInput, TOutput>(
            CouchDBContextMultiDatabaseHelperGetArgs<TInput, TOutput> args, Func<string> currentDatabaseNameBuilder)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // Skip can only be carried past a database if that database's total is known from
            // Totals.
            if (args.Skip > 0 && args.Totals == null)
            {
                throw new InvalidOperationException("O valor args.Totals deve ser informado caso args.Skip seja maior que 0.");
            }

            IEnumerable<string> databases = await this.GetDatabases(args.DatabasePattern, currentDatabaseNameBuilder)
                .ConfigureAwait(false);

            if (args.OrderDesc)
            {
                databases = databases.OrderByDescending(db => db);
                // Appends to the caller's args.Command, so the change persists on the args object.
                args.Command += "&descending=true";
            }
            else
            {
                databases = databases.OrderBy(db => db);
            }

            // Totals is read by loop position, and the last database never needs its entry, hence
            // the count minus one.
            if (args.Totals != null && args.Totals.Count() < databases.Count() - 1)
            {
                throw new InvalidOperationException("A quantidade de itens em args.Totals deve ser igual ou maior à quantidade de bases de dados menos 1.");
            }

            var result = new List<TOutput>();
            int maxListIndex = databases.Count() - 1;

            for (int i = 0; i <= maxListIndex; i++)
            {
                var database = databases.ElementAt(i);
                var databaseCommand = args.Command;
                if (args.Limit > 0)
                {
                    // Requests only what is still missing: with Limit 10 and 4 items already
                    // collected, the next database gets limit=6.
                    databaseCommand = $"{databaseCommand}&limit={args.Limit - result.Count}";
                }

                if (args.Skip > 0)
                {
                    databaseCommand = $"{databaseCommand}&skip={args.Skip}";
                }

                var getResult = await this.ExecuteHandlingDatabaseNotFound(
                            () => this.Context.GetAsync(database, databaseCommand),
                            (out bool handled) =>
                            {
                                // A missing database counts as handled: the flag is cleared and an
                                // empty string makes this database contribute nothing.
                                handled = true;
                                this._useCacheDictionary[args.DatabasePattern] = false;
                                return Task.FromResult(string.Empty);
                            })
                        .ConfigureAwait(false);

                if (!string.IsNullOrEmpty(getResult))
                {
                    TInput bucketResult = JsonConvert.DeserializeObject<TInput>(
                        getResult, args.JsonSerializerSettings);

                    result.AddRange(args.ResultSelect(bucketResult));
                }

                // Stops as soon as enough items are collected; later databases are not queried.
                if (args.Limit > 0 && result.Count >= args.Limit)
                {
                    break;
                }

                // Skip carries over: with Skip 30 and Totals [25, 40], an empty first database
                // leaves Skip 5 for the second; once any item is found, Skip becomes 0. This
                // mutates the caller's args.
                if (args.Skip > 0 && i < maxListIndex)
                {
                    if (result.Count > 0)
                    {
                        args.Skip = 0;
                    }
                    else
                    {
                        args.Skip = args.Skip - args.Totals.ElementAt(i);
                    }
                }
            }

            // ResultSelect may return more than the requested limit, so the result is trimmed.
            return args.Limit > 0 ? result.Take(args.Limit) : result;
        }

        /// <summary>
        /// Maps each id to the highest-named database containing it; ids found nowhere are returned
        /// with a null database.
        /// </summary>
        public async Task<IEnumerable<CouchDBDatabaseValue<string>>> FindDatabasesForIdsAsync(
            string databasePattern, IEnumerable<string> ids, Func<string> currentDatabaseNameBuilder)
        {
            IEnumerable<string> databases = (await this.GetDatabases(databasePattern, currentDatabaseNameBuilder)
                .ConfigureAwait(false)).OrderByDescending(db => db);

            // Shape template for DeserializeAnonymousType, describing rows with id and error
            // fields.
            var allIdsResultAlternate =
                new
                {
                    rows = new[]
                    {
                        new
                        {
                            id = string.Empty,
                            error = string.Empty
                        }
                    }
                };

            IEnumerable<string> idsToFind = ids.AsEnumerable();
            var result = new List<CouchDBDatabaseValue<string>>();
            foreach (string database in databases)
            {
                var idRequest = new { keys = idsToFind };
                string idRequestJson = JsonConvert.SerializeObject(idRequest);
                // Posts the remaining ids as keys to _all_docs and blocks synchronously on the
                // response.
                var allIdsResult = JsonConvert.DeserializeAnonymousType(this.Context.PostAsync(database, "_all_docs?include_docs=false", idRequestJson).GetAwaiter().GetResult(), allIdsResultAlternate);
                // Rows carrying an error, as CouchDB returns for unknown keys, are skipped.
                result.AddRange(allIdsResult.rows.Where(row => row.error == null).Select(row => new CouchDBDatabaseValue<string>(database, row.id)));

                // Lazy query over the growing result, so each check reflects ids found so far.
                idsToFind = ids.Where(id => !result.Any(item => item.Value == id));
                if (!idsToFind.Any())
                {
                    break;
                }
            }

            if (idsToFind.Any())
            {
                result.AddRange(idsToFind.Select(id => new CouchDBDatabaseValue<string>(null, id)));
            }

            return result;
        }

        /// <summary>
        /// Lists databases up to the current name, choosing the flag passed to the context from the
        /// per-pattern state.
        /// </summary>
        private async Task<IEnumerable<string>> GetDatabases(string databasePattern, Func<string> currentDatabaseNameBuilder)
        {
            string currentDatabase = currentDatabaseNameBuilder();
            string lastDatabaseInCache = this.GetLastDatabaseFromCache(databasePattern);

            // The stored flag is ignored and false is used when the cached last database sorts
            // after the current name, or when no entry exists.
            bool updateCache = string.Compare(lastDatabaseInCache, currentDatabase, StringComparison.Ordinal) > 0;
            if (updateCache || !this._useCacheDictionary.TryGetValue(databasePattern, out updateCache))
            {
                updateCache = false;
            }

            IEnumerable<string> databases = await this.Context.GetDatabases(updateCache, databasePattern,
                db => string.Compare(db, currentDatabase, StringComparison.Ordinal) <= 0).ConfigureAwait(false);

            // After a listing made with false, marks the pattern as cached and remembers its
            // highest name; an empty listing leaves the previous name untouched.
            if (!updateCache)
            {
                this._useCacheDictionary[databasePattern] = true;
                lastDatabaseInCache = databases
                    .OrderByDescending(db => db)
                    .FirstOrDefault();

                if (!string.IsNullOrEmpty(lastDatabaseInCache))
                {
                    this._lastDatabaseDictionary[databasePattern] = lastDatabaseInCache;
                }
            }

            return databases;
        }

        /// <summary>
        /// Returns null when nothing has been recorded for the pattern.
        /// </summary>
        private string GetLastDatabaseFromCache(string databasePattern)
        {
            string lastDatabaseInCache = null;
            if (this._lastDatabaseDictionary.TryGetValue(databasePattern, out lastDatabaseInCache))
            {
                return lastDatabaseInCache;
            }

            return null;
        }
    }
}
