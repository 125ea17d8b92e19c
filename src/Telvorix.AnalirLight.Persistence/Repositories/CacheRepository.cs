/*
 * Keeps string values in a SQLite key/value cache through the injected connection, writing each
 * value to two tables. The Cache table holds the value's UTF-8 bytes, protected for the current
 * logged-in user, and the CacheNew table holds the plain string. The constructor creates any
 * missing table, so the repository can be used as soon as it is built. Set writes both tables,
 * while Get and Get<T> read only the protected blob and unprotect it; Get<T> then parses the
 * result as JSON. Writes to either table go through one static lock shared by every instance.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Telvorix.AnalirLight.Contracts.Persistence;
using Telvorix.AnalirLight.Persistence.Models;
using Telvorix.AnalirLight.Security;

namespace Telvorix.AnalirLight.Persistence.Repositories
{
    public partial class CacheRepository : IProvideCacheRepository
    {
        #region [[ constructor ]]

        public CacheRepository(Contracts.Persistence.IDbConnection connection)
        {
            this.connectionInstance = connection;
            // Runs before any Get or Set, so the queries below always have their tables to hit.
            this.InitializeDataBase();
        }

        #endregion

        #region [ create key ]

        public string CreateKeyForLogin(string login, string key)
        {
            // Plain concatenation with no separator: login "ab" with key "c" and login "a" with
            // key "bc" both give "abc".
            return login + key;
        }

        #endregion

        #region [[ IObjectCache implementation ]]

        public void Set(string key, string value)
        {
            // A null value keeps the rows and sets both to null instead of deleting them, so a
            // later Get returns null for that key.
            if (value == null)
            {
                this.SetValueBlob(key, null);
                this.SetValueString(key, null);
                return;
            }

            var data = Encoding.UTF8.GetBytes(value);
            // Only the blob is protected; the copy written by SetValueString on the next lines
            // stays as plain text.
            data = Crypto.ProtectDataForCurrentLoggedUser(data);

            this.SetValueBlob(key, data);
            this.SetValueString(key, value);
        }

        public string Get(string key)
        {
            var result = this.GetValueBlob(key);
            if (result == null)
                return null;
            // A null result from unprotecting is treated the same as a missing key.
            result = Crypto.UnprotectDataForCurrentLoggedUser(result);
            if (result == null)
                return null;
            return Encoding.UTF8.GetString(result);
        }

        /// <summary>
        /// Gives default(T) when the key is missing, when unprotecting yields null, or when JSON
        /// parsing throws, since the exception is swallowed. Set stores the raw string, so this
        /// only works if that string was JSON for T.
        /// </summary>
        public T Get<T>(string key)
        {
            var result = default(T);
            var data = this.GetValueBlob(key);
            if (data == null)
                return result;
            data = Crypto.UnprotectDataForCurrentLoggedUser(data);
            if (data == null)
                return result;

            var jsonData = Encoding.UTF8.GetString(data);
            if (jsonData != null)
            {
                try
                {
                    result = JsonConvert.DeserializeObject<T>(jsonData);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        #endregion

        #region [ blod low data operation ]

        /// <summary>
        /// Uses the first matching row only; null means either no row or a row whose value was set
        /// to null.
        /// </summary>
        private byte[] GetValueBlob(string key)
        {
            // select
            var cache = this.connectionInstance
                .Get<Cache>()
                .Where(c => c.Key == key)
                .FirstOrDefault();

            if (cache != null)
                return cache.Value;

            return null;
        }

        private void SetValueBlob(string key, byte[] value)
        {
            // Holding the lock across the select and the insert or update stops two writers in
            // this process from both seeing no row and inserting the same key twice.
            lock (CacheRepository.wLock)
            {
                // select
                var cache = this.connectionInstance
                    .Get<Cache>()
                    .Where(c => c.Key == key)
                    .FirstOrDefault();

                // insert
                if (cache == null)
                {
                    cache = new Cache() { Key = key, Value = value };
                    this.connectionInstance.Insert(cache);
                }
                // update
                else
                {
                    cache.Value = value;
                    this.connectionInstance.Update(cache);
                }
            }
        }

        #endregion

        #region [ string low data operation ]

        private string GetValueString(string key)
        {
            // select
            var cache = this.connectionInstance
                .Get<CacheNew>()
                .Where(c => c.Key == key)
                .FirstOrDefault();

            if (cache != null)
                return cache.Value;

            return null;
        }

        private void SetValueString(string key, string value)
        {
            lock (CacheRepository.wLock)
            {
                // select
                var cache = this.connectionInstance
                    .Get<CacheNew>()
                    .Where(c => c.Key == key)
                    .FirstOrDefault();

                // insert
                if (cache == null)
                {
                    cache = new CacheNew() { Key = key, Value = value };
                    this.connectionInstance.Insert(cache);
                }
                // update
                else
                {
                    cache.Value = value;
                    this.connectionInstance.Update(cache);
                }
            }
        }

        #endregion

        #region [[ low operation ]]

        public bool IsTableExists<T>()
        {
            // ToString on a Type gives the namespace-qualified name, and that is the name compared
            // against sqlite_master.
            var name = typeof(T).ToString();
            // The name is bound to the ? parameter rather than pasted into the SQL text.
            var sql = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = ?";
            var count = this.connectionInstance.ExecuteScalar<int>(sql, name);
            return count > 0;
        }

        private void InitializeDataBase()
        {
            if (!this.IsTableExists<Cache>())
                this.connectionInstance.CreateTable<Cache>();
            if (!this.IsTableExists<CacheNew>())
                this.connectionInstance.CreateTable<CacheNew>();
        }

        #endregion

        #region [[ private variable ]]
        
        /// <summary>
        /// Static, so one lock guards writes from all instances and to both tables.
        /// </summary>
        private static object wLock = new object();
        
        #endregion
    }
}
