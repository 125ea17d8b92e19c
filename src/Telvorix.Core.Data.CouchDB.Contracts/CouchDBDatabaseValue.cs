/*
 * Pairs a value with the name of the database it came from; both properties stay settable after
 * construction.
 */
namespace Telvorix.Core.Data.CouchDB.Contracts
{
    public class CouchDBDatabaseValue<TValue>
    {
        public CouchDBDatabaseValue(string database, TValue value)
        {
            Database = database;
            Value = value;
        }

        public string Database { get; set; }

        public TValue Value { get; set; }
    }
}
