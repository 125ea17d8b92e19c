/*
 * Contract for working across a set of databases whose names match a pattern, with the current
 * database named by a caller-supplied builder function. It covers creating the current database,
 * removing older ones while keeping a given count, running an action on each matching database,
 * paged gets, and finding the databases that hold given ids. Per-database results come back tagged
 * with their database name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvorix.Core.Data.CouchDB.Contracts
{
    public interface ICoucbDBContextMultiDatabaseHelper
    {
        #region Propriedades

        ICouchDBContext Context { get; }

        #endregion

        #region Metodos

        bool MarkCacheForUpdate(string databasePattern);

        Task<CouchDBDatabaseValue<bool>> CreateCurrentDatabaseIfNotExistsAsync(string databasePattern, Func<string> currentDatabaseNameBuilder);
        Task<IEnumerable<string>> DeleteOlderDatabasesAsync(string databasePattern, int databasesToKeepCount, Func<string> currentDatabaseNameBuilder);

        Task<IEnumerable<CouchDBDatabaseValue<TResult>>> ExecuteOnAllDatabasesAsync<TResult>(string databasePattern, Func<string> currentDatabaseNameBuilder, CouchDBDatabaseAction<TResult> action);

        /// <summary>
        /// The notFoundAction delegate returns its handled flag through an out parameter, so every
        /// implementation must assign it before returning.
        /// </summary>
        Task<TResult> ExecuteHandlingDatabaseNotFound<TResult>(Func<Task<TResult>> action, CoucbDBContextMultiDatabaseActionHandler<TResult> notFoundAction);

        Task<IEnumerable<TOutput>> GetAsync<TInput, TOutput>(CouchDBContextMultiDatabaseHelperGetArgs<TInput, TOutput> args, Func<string> currentDatabaseNameBuilder);
        Task<IEnumerable<CouchDBDatabaseValue<string>>> FindDatabasesForIdsAsync(string databasePattern, IEnumerable<string> ids, Func<string> currentDatabaseNameBuilder);

        #endregion
    }
}
