/*
 * Delegate run against a context for one named database, returning a result.
 */
namespace Telvorix.Core.Data.CouchDB.Contracts
{
    public delegate TResult CouchDBDatabaseAction<out TResult>(ICouchDBContext context, string database);
}
