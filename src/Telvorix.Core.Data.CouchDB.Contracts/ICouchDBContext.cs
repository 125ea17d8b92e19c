/*
 * Contract for a disposable CouchDB client. It lists databases, optionally from a cache, and
 * creates and deletes databases. It sends GET, POST, PUT and DELETE commands that return response
 * text, and it uploads attachments, reads them back and looks up their size.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvorix.Core.Data.CouchDB.Contracts
{
    public interface ICouchDBContext : IDisposable
    {
        Task<IEnumerable<string>> GetDatabases(bool useCache);
        /// <summary>
        /// This overload adds a name pattern and a predicate over database names to the listing
        /// call.
        /// </summary>
        Task<IEnumerable<string>> GetDatabases(bool useCache, string pattern, Func<string, bool> predicate);

        Task<bool> CreateDatabaseIfNotExistsAsync(string dataBase);

        Task<string> DeleteDatabaseAsync(string dataBase);

        Task<string> GetAsync(string command);

        Task<string> GetAsync(string dataBase, string command);

        Task<string> PostAsync(string dataBase, string command, string body);
        Task<string> PostIgnoringConflictAsync(string dataBase, string command, string body);

        Task<string> PutAsync(string dataBase, string command, string body);

        /// <summary>
        /// A delete takes the revision alongside the id, because CouchDB requires the current
        /// revision for a document delete.
        /// </summary>
        Task<string> DeleteAsync(string dataBase, string id, string rev);

        Task<string> PutAttachmentAsync(string dataBase, string documentId, string attachment, string revision, byte[] file);

        Task<byte[]> GetAttachmentAsync(string dataBase, string documentId, string attachment);
        Task<int> GetAttachmentSizeAsync(string dataBase, string documentId, string attachment);
    }
}
