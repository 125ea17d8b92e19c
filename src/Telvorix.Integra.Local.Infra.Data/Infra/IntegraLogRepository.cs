/*
 * Stores log entries as camel-cased JSON documents in a fixed database through the CouchDB
 * context, creating that database lazily on the first write. A flag guarded by a lock makes the
 * creation call run once per instance, even with concurrent writers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Threading.Tasks;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    /// <summary>
    /// Repositório para registro de logs.
    /// </summary>
    public class IntegraLogRepository : IIntegraLogRepository
    {
        private const string DataBase = "telvorix-integra-log";
        private readonly ICouchDBContext _couchDBContext;
        private readonly object _tryCreateDatabaseLock = new object();
        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// Starts true and is set false only after creation returns, so if creation throws, the
        /// next AddAsync tries again.
        /// </summary>
        private bool _tryCreateDatabase = true;

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="couchDBContext">Contexto do couchDB.</param>
        public IntegraLogRepository(ICouchDBContext couchDBContext)
        {
            _couchDBContext = couchDBContext ?? throw new ArgumentNullException(nameof(couchDBContext));
        }

        /// <summary>
        /// Adiciona um log registrado na database.
        /// </summary>
        /// <param name="entity">O modelo a ser adicionado.</param>
        public async Task AddAsync(IntegraLogModel entity)
        {
            // Runs synchronously, blocking the caller on the first write before serialization and
            // the post.
            CreateDatabaseIfNotExists();
            var document = JsonConvert.SerializeObject(entity, _jsonSerializerSettings);
            await _couchDBContext.PostAsync(DataBase, string.Empty, document).ConfigureAwait(false);
        }

        private void CreateDatabaseIfNotExists()
        {
            if (_tryCreateDatabase)
            {
                lock (_tryCreateDatabaseLock)
                {
                    // Rechecked inside the lock so threads that queued behind the first creator
                    // skip the call once it has finished.
                    if (_tryCreateDatabase)
                    {
                        _couchDBContext.CreateDatabaseIfNotExistsAsync(DataBase).GetAwaiter().GetResult();
                        _tryCreateDatabase = false;
                    }
                }
            }
        }
    }
}
