/*
 * Adapts sqlite-net's SQLiteConnection to the contracts' IDbConnection. The explicit interface
 * members forward straight to the base class, while Get adds a forgiving read and CreateTable a
 * fixed creation flag.
 */
using System.Collections.Generic;
using System.Linq;
using Telvorix.AnalirLight.Contracts.Persistence;
using SQLite;

namespace Telvorix.AnalirLight.Persistence
{
    /// <summary>
    /// Wrapper around SQLiteConnection
    /// </summary>
    public class DbConnection : SQLiteConnection, Contracts.Persistence.IDbConnection
    {
        /// <summary>
        /// The true argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns are stored
        /// as ticks.
        /// </summary>
        public DbConnection(string dbName) : base(dbName, true)
        {
        }

        /// <summary>
        /// Reads the whole table into a list. Any exception yields an empty list, so callers cannot
        /// tell a failed read from a table with no rows.
        /// </summary>
        public List<T> Get<T>() where T : class, new()
        {
            try
            {
                return Table<T>().ToList();
            }
            catch
            {
                return Enumerable.Empty<T>().ToList();
            }
        }

        #region IDbConnection implementation

        int IDbConnection.Insert(object obj)
        {
            return base.Insert(obj);
        }

        int IDbConnection.Update(object obj)
        {
            return base.Update(obj);
        }

        int IDbConnection.Delete(object obj)
        {
            return base.Delete(obj);
        }

        int IDbConnection.DropTable<T>()
        {
            return base.DropTable<T>();
        }

        T IDbConnection.ExecuteScalar<T>(string query, object[] args)
        {
            return base.ExecuteScalar<T>(query, args);
        }

        void IDbConnection.Close()
        {
            base.Close();
        }


        #endregion IDbConnection implementation

        public int CreateTable<T>()
        {
            return (int)base.CreateTable<T>(CreateFlags.None);
        }


    }
}
