/*
 * Stores cache entries as CouchDB documents in one fixed database, which is created lazily on the
 * first call of any operation. Entries are serialized with camel-case names and their Id mapped to
 * _id, so the entry id is also the document key used for reads, updates and deletes. Updates and
 * deletes first fetch the stored document to get its current _rev, which CouchDB requires before
 * it will change or remove a document.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    public class IntegraCacheRepository : IIntegraCacheRepository
    {
        private const string DataBase = "telvorix-integra-cache";

        private readonly ICouchDBContext _couchDBContext;
        /// <summary>
        /// Guards the one-time database creation so concurrent first calls issue it only once.
        /// </summary>
        private readonly object _tryCreateDatabaseLock = new object();

        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = IntegraCacheSerializeContractResolver.Instance
        };

        /// <summary>
        /// Cleared only after creation succeeds; if creation throws, the next call tries again.
        /// </summary>
        private bool _tryCreateDatabase = true;

        public IntegraCacheRepository(ICouchDBContext couchDBContext)
        {
            _couchDBContext = couchDBContext
              ?? throw new ArgumentNullException(nameof(couchDBContext));
        }

        public async Task<string> GetAsync(string id)
        {
            CreateDatabaseIfNotExists();
            return await _couchDBContext.GetAsync(DataBase, id).ConfigureAwait(false);
        }

        public async Task AddAsync(IntegraCacheModel entity)
        {
            CreateDatabaseIfNotExists();
            string entityJson = JsonConvert.SerializeObject(entity, _jsonSerializerSettings);
            // The body carries _id, so the posted document is keyed by the entry's Id.
            await _couchDBContext.PostAsync(DataBase, string.Empty, entityJson).ConfigureAwait(false);
        }

        public async Task AddOrUpdateAsync(IntegraCacheModel entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            CreateDatabaseIfNotExists();

            string entityJson = JsonConvert.SerializeObject(entity, _jsonSerializerSettings);
            string existsEntityResult = await _couchDBContext.GetAsync(DataBase, entity.Id).ConfigureAwait(false);

            // A null lookup result is treated as no stored document, so the entry is created
            // instead of updated.
            if (existsEntityResult == null)
            {
                await _couchDBContext.PostAsync(DataBase, string.Empty, entityJson).ConfigureAwait(false);
                return;
            }

            JObject newJObject = JObject.Parse(entityJson);
            JObject existsjObject = JObject.Parse(existsEntityResult);
            // Copying the stored _rev into the new body marks the PUT as a replacement of the
            // current revision; without it CouchDB rejects the write as a conflict.
            newJObject["_rev"] = existsjObject["_rev"];

            entityJson = newJObject.ToString(Formatting.None);
            await _couchDBContext.PutAsync(DataBase, entity.Id, entityJson).ConfigureAwait(false);
        }

        public async Task DeleteAsync(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            CreateDatabaseIfNotExists();

            string existsEntityResult = await _couchDBContext.GetAsync(DataBase, id).ConfigureAwait(false);

            // Deleting an id with no stored document does nothing; otherwise its current _rev is
            // passed because a delete must name the revision it removes.
            if (existsEntityResult != null)
            {
                JObject jObject = JObject.Parse(existsEntityResult);
                await _couchDBContext.DeleteAsync(DataBase, id, jObject["_rev"].Value<string>()).ConfigureAwait(false);
            }
        }

        private void CreateDatabaseIfNotExists()
        {
            if (_tryCreateDatabase)
            {
                lock (_tryCreateDatabaseLock)
                {
                    // Checked again inside the lock because another thread may have finished
                    // creation while this one waited.
                    if (_tryCreateDatabase)
                    {
                        _couchDBContext.CreateDatabaseIfNotExistsAsync(DataBase).GetAwaiter().GetResult();
                        _tryCreateDatabase = false;
                    }
                }
            }
        }

        private class IntegraCacheSerializeContractResolver : CamelCasePropertyNamesContractResolver
        {
            public static IntegraCacheSerializeContractResolver Instance { get; } = new IntegraCacheSerializeContractResolver();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);

                // Compared ignoring case because the base resolver has already camel-cased the
                // name, turning Id into id; any property with that name, in any type this resolver
                // serializes, becomes _id.
                if (property.PropertyName.Equals(nameof(IntegraCacheModel.Id), StringComparison.OrdinalIgnoreCase))
                {
                    property.PropertyName = "_id";
                }

                return property;
            }
        }
    }
}
