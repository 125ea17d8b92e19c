using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Contracts.Persistence;

namespace Telvorix.AnalirLight.Persistence
{
    /// <summary>
    /// Implements the IRepository provided by the Contracts. It acts as a generic repository that stores and synchronize data between the Cache and Dto.
    /// </summary>
    public class InMemoryRepository : Contracts.Persistence.IRepository
    {
        /// <summary>
        /// This is optional. When it is null, changes stay in memory only and both sync methods do
        /// nothing.
        /// </summary>
        private Contracts.Persistence.IManageMemCacheDbSync cachDbManager;
        /// <summary>
        /// Each table is a List&lt;T&gt; keyed by typeof(T).ToString(), the full type name. The
        /// dictionary is concurrent, but the lists inside it are plain List&lt;T&gt; with no
        /// locking here.
        /// </summary>
        private ConcurrentDictionary<string, object> repo = new ConcurrentDictionary<string, object>();

        public InMemoryRepository(IManageMemCacheDbSync MemCacheDbSyncManager = null)
        {
            this.cachDbManager = MemCacheDbSyncManager;
        }

        /// <summary>
        /// Checks if table key already exists in the dictionary. 
        /// If it doesn't, creates table.
        /// </summary>
        public void CreateTable<T>() where T : BaseEntity
        {
            var tableName = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: tableName))
            {
                this.repo.TryAdd(key: tableName, value: new List<T>());
            }
            // This runs even when the table already existed, pushing its current contents to the
            // cache Db.
            this.SyncChangesFromMemToDb<T>();
        }

        /// <summary>
        /// Gets the entity with key that matches the entity id.
        /// </summary>
        /// <param name="id">Id of the enitity</param>
        /// <returns>The T object</returns>
        public T Get<T>(Guid id)
            where T : BaseEntity
        {
            var repoValue = typeof(T).ToString();
            if (this.repo.ContainsKey(key: repoValue))
            {
                // If the stored value is not a List<T>, the as cast gives null and default(T) is
                // returned.
                var Repository = this.repo[key: repoValue] as List<T>;
                if (Repository != null)
                    return Repository.FirstOrDefault(predicate: a => a.Id == id);

                return default(T);
            }
            // Reading a table that was never created throws, whereas the Delete methods return
            // silently.
            throw new KeyNotFoundException(message: "Table does not exists.");
        }

        /// <summary>
        /// Gets all entities within the dictionary table with given key
        /// </summary>
        public List<T> Get<T>() where T : BaseEntity
        {
            var repoValue = typeof(T).ToString();
            if (this.repo.ContainsKey(key: repoValue))
            {
                // Returns the live list, not a copy. Changes a caller makes to it alter the store
                // without any sync.
                return this.repo[key: repoValue] as List<T>;
            }
            throw new KeyNotFoundException(message: "Table does not exists.");
        }

        /// <summary>
        /// Gets all entities with the given parameters
        /// </summary>
        /// <param name="param">The key and values of the entity properties to filter</param>
        public List<T> Get<T>(IEnumerable<KeyValuePair<string, object>> param) where T : BaseEntity
        {
            var key = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: key))
            {
                throw new KeyNotFoundException(message: "Table does not exists.");
            }
            var repository = this.repo[key: key] as List<T>;
            // A null param returns the whole live list.
            if (repository != null && param != null)
            {
                // The filter is seeded with 1 == 1 so each pair can be ANDed on. With no pairs,
                // every row matches.
                Expression expression = Expression.Equal(left: Expression.Constant(value: 1),
                    right: Expression.Constant(value: 1));

                IQueryable<T> data = repository.AsQueryable<T>();

                var item = Expression.Parameter(type: typeof(T), name: "items");

                foreach (var key_value in param)
                {
                    var member = Expression.PropertyOrField(expression: item, propertyOrFieldName: key_value.Key);

                    Expression e2 = null;
                    // For nullable members, the constant is typed to the member so
                    // Expression.Equal sees matching types. Otherwise the constant takes the
                    // value's runtime type, which must equal the member type, e.g. a long value
                    // for an int property has no Equal operator and throws.
                    if (Nullable.GetUnderlyingType(member.Type) != null)
                    {
                        e2 = Expression.Constant(value: key_value.Value, type: member.Type);
                    }
                    else
                    {
                        e2 = Expression.Constant(value: key_value.Value);
                    }

                    // A Version key keeps rows whose Version is less than the given value, not
                    // equal to it.
                    if (member.ToString().Equals(value: "items.Version"))
                    {
                        var equal = Expression.LessThan(left: member, right: e2);

                        // Expression.And on booleans is a non-short-circuit logical and, so every
                        // clause is evaluated but the result matches AndAlso.
                        expression = Expression.And(left: expression, right: equal);
                    }
                    else
                    {
                        var equal = Expression.Equal(left: member, right: e2);

                        expression = Expression.And(left: expression, right: equal);
                    }
                }

                var exp = Expression.Call(type: typeof(Queryable), methodName: "Where",
                    typeArguments: new Type[] { data.ElementType },
                    arguments: new Expression[] { data.Expression, Expression.Lambda<Func<T, bool>>(body: expression, parameters: item) });


                // This runs as LINQ to Objects over the list. The result is a new list holding the
                // same entity references.
                return data.Provider.CreateQuery<T>(expression: exp).ToList();
            }
            return repository;
        }

        /// <summary>
        /// Checks if key exists in the dictionary odf not, creates otherwise, then saves the entity to the dictionary
        /// </summary>
        public void Save<T>(T entity) where T : BaseEntity
        {
            var repoValue = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: repoValue))
            {
                this.repo.TryAdd(key: repoValue, value: new List<T>());
            }
            var Repository = this.repo[key: repoValue] as List<T>;

            // Save always assigns a fresh Guid Id, overwriting any Id the caller set.
            if (entity.GetType().GetProperty(name: "Id") != null)
                entity.GetType().GetProperty(name: "Id").SetValue(obj: entity, value: System.Guid.NewGuid());

            if (Repository != null)
                Repository.Add(item: entity);

            this.SyncChangesFromMemToDb<T>();
        }

        /// <summary>
        /// Checks if key exists in the dictionary, modified the values of a set of entities with given Key-value settlement
        /// </summary>
        /// <param name="updateDto">The property names and their new values to modify for an entity</param>
        /// <param name="where">The metadata to filter the entity for update</param>
        public void Update<T>(IEnumerable<KeyValuePair<string, object>> updateDto,
            IEnumerable<KeyValuePair<string, object>> where) where T : BaseEntity
        {

            var repoKey = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: repoKey))
            {
                throw new KeyNotFoundException(message: "Table does not exists.");
            }
            // Rows are matched by the same rules as Get with param, so Version means "less than".
            // A null where selects every row. The values are set on the shared references, so the
            // stored list changes in place.
            var items = this.Get<T>(param: where);


            if (items != null)
            {
                foreach (var item in items)
                {
                    foreach (var kvp in updateDto)
                    {
                        item.GetType().GetProperty(name: kvp.Key).SetValue(obj: item, value: kvp.Value);
                    }
                }
            }

            this.SyncChangesFromMemToDb<T>();
        }

        /// <summary>
        /// Checks if the key exists in the dictionary. Finds the entity with the matching id and deletes it.
        /// </summary>
        /// <param name="id">The id of the entity to delete</param>
        public void Delete<T>(Guid id) where T : BaseEntity
        {
            var repoValue = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: repoValue))
            {
                // For a missing table, the delete is a no-op and no sync happens.
                return;
            }

            var Repository = this.repo[key: repoValue] as List<T>;
            if (Repository != null)
                Repository.RemoveAll(match: i => i.Id == id);

            this.SyncChangesFromMemToDb<T>();
        }

        /// <summary>
        /// Checks if the key exists in the dictionary. Finds the entity with the matching parameters and deletes it.
        /// </summary>
        /// <param name="match">The function to match the entity for deletion</param>
        public void Delete<T>(Predicate<T> match) where T : BaseEntity
        {
            var repoValue = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: repoValue))
            {
                return;
            }
            var Repository = this.repo[key: repoValue] as List<T>;
            if (Repository != null)
                Repository.RemoveAll(match: match);

            this.SyncChangesFromMemToDb<T>();
        }

        /// <summary>
        /// Checks if the key exists in the dictionary. Clears the whole list of the given T object.
        /// </summary>
        public void DeleteAll<T>() where T : BaseEntity
        {
            var repoValue = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: repoValue))
            {
                return;
            }
            var Repository = this.repo[key: repoValue] as List<T>;
            if (Repository != null)
                Repository.Clear();

            this.SyncChangesFromMemToDb<T>();
        }

        /// <summary>
        /// The delete method wit given parameters
        /// </summary>
        /// <param name="param">The KeyValuePair for matching the data to delete</param>
        public void Delete<T>(IEnumerable<KeyValuePair<string, object>> param) where T : BaseEntity
        {
            var key = typeof(T).ToString();
            if (!this.repo.ContainsKey(key: key))
            {
                return;
            }
            var items = this.repo[key: key] as List<T>;
            if (items != null)
                this.Get<T>(param: param)
                    .ForEach(action: e =>
                    {
                        items.Remove(item: e);
                    });

            this.SyncChangesFromMemToDb<T>();
        }

        /// <summary>
        /// Helper method to sync cache to the DB. A mechanism that updates the cache Database based on the changes that happens in-memory.
        /// </summary>
        private void SyncChangesFromMemToDb<T>() where T : BaseEntity
        {
            if (cachDbManager != null)
            {
                var repo = this.Get<T>();
                cachDbManager.SyncToCacheDb<T>(repo);
            }
        }

    /// <summary>
    /// Helper method to sync cache from Db to memory.
        /// It happens when we need to get initial data from the Db. Useful when we restart the application.
        /// </summary>
        public void SyncChangesFromDbToMem<T>() where T : BaseEntity
        {
            if (cachDbManager != null)
            {
                var key = typeof(T).ToString();
                if (!this.repo.ContainsKey(key: key))
                {
                    this.repo.TryAdd(key: key, value: new List<T>());
                }

                var items = cachDbManager.FetchFromCacheDb<T>();
                this.repo[key: key] = items;
            }
        }
    }
}
