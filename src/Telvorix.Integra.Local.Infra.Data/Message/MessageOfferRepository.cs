/*
 * Resolves an offer's source system and message type by offer id through three tiers: a
 * per-instance in-memory dictionary, a cache repository keyed "offer:{id}", and an authenticated
 * GET to the administration endpoint. Handle tries the tiers in that order and stops at the first
 * hit. Each slower tier copies its result into the faster ones, so a later query for the same id
 * is served from memory. The two slower tiers lock on an object per offer id and recheck memory
 * inside the lock, so concurrent queries for one offer wait for the first to fill memory instead
 * of repeating the lookup. All async calls are blocked on synchronously.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Infra.Http;
using Telvorix.Core.Infra.Http.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    public class MessageOfferRepository : IQueryHandler<MessageOfferQueryModel, MessageOfferModel>
    {
        /// <summary>
        /// In-memory tier keyed by offer id; it lives as long as this repository instance and
        /// entries are never removed.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, MessageOfferModel> _data;
        private readonly IAppHttpClient _appHttpClient;
        private readonly IIntegraLogger _logger;
        private readonly IJwtTokenManager _jwtTokenManager;
        private readonly IIntegraCacheRepository _cacheRepository;
        /// <summary>
        /// One lock object per offer id string, created on first use by GetOrAdd, so lookups for
        /// different offers don't block each other while lookups for the same offer run one at a
        /// time.
        /// </summary>
        private readonly ConcurrentDictionary<string, Object> _cacheLock = new ConcurrentDictionary<string, object>();

        public MessageOfferRepository(
            IAppHttpClient appHttpClient,
            IIntegraLogger logger,
            IJwtTokenManager jwtTokenManager,
            IIntegraCacheRepository cacheRepository)
        {
            _appHttpClient = appHttpClient ?? throw new ArgumentNullException(nameof(appHttpClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _jwtTokenManager = jwtTokenManager ?? throw new ArgumentNullException(nameof(jwtTokenManager));
            _cacheRepository = cacheRepository ?? throw new ArgumentNullException(nameof(cacheRepository));
            _data = new ConcurrentDictionary<Guid, MessageOfferModel>();
        }

        /// <summary>
        /// Any exception from the cache repository, the token manager, the HTTP call or the
        /// response parsing propagates to the caller.
        /// </summary>
        public MessageOfferModel Handle(MessageOfferQueryModel query)
        {
            MessageOfferModel model = null;

            if (TryGetFromMemoryCache(query, ref model))
            {
                return model;
            }

            if (TryGetFromCouchDbCache(query, ref model))
            {
                return model;
            }

            if (TryGetFromWebApi(query, ref model))
            {
                return model;
            }

            return null;
        }

        private bool TryGetFromMemoryCache(MessageOfferQueryModel query, ref MessageOfferModel entity)
        {
            _logger.Debug(GetType().Name, $"Obtendo oferta {query.OfferGuid} do cache em memória...");
            // On a miss TryGetValue sets entity to null, overwriting whatever the caller passed
            // in, which is why the result is read from entity.
            _data.TryGetValue(query.OfferGuid, out entity);

            return entity != null;
        }

        private bool TryGetFromCouchDbCache(MessageOfferQueryModel query, ref MessageOfferModel entity)
        {
            _logger.Debug(GetType().Name, $"Obtendo oferta {query.OfferGuid} do cache em banco de dados...");

            // Same per-offer lock as TryGetFromWebApi, so a cache read and an API fetch for one
            // offer never run at once.
            lock (_cacheLock.GetOrAdd(query.OfferGuid.ToString(), _ => new object()))
            {
                // Another thread holding the lock may have filled memory already; rechecking here
                // avoids a second cache read.
                if (!TryGetFromMemoryCache(query, ref entity))
                {
                    var cachedData = _cacheRepository.GetAsync($"offer:{query.OfferGuid}")
                                                     .GetAwaiter()
                                                     .GetResult();

                    if (cachedData != null)
                    {
                        // A deserialized entry is only promoted to memory; SetMemory does not
                        // write back to the cache repository.
                        entity = JsonConvert.DeserializeObject<MessageOfferModel>(cachedData);
                        SetMemory(entity);
                    }
                }
            }

            return entity != null;            
        }

        private bool TryGetFromWebApi(MessageOfferQueryModel query, ref MessageOfferModel entity)
        {
            _logger.Debug(GetType().Name, $"Obtendo oferta {query.OfferGuid} da web API...");

            lock (_cacheLock.GetOrAdd(query.OfferGuid.ToString(), _ => new object()))
            {
                // A thread that waited on the lock usually finds the offer in memory here and
                // returns it without calling the API.
                if (!TryGetFromMemoryCache(query, ref entity))
                {
                    // Obtém o token JWT.
                    var accessToken = _jwtTokenManager.GetToken(query.JwtTokenOptions).GetAwaiter().GetResult();

                    _logger.Debug(GetType().Name, "Consultando servidor...");

                    // Monta os parâmetros da URL de consulta.
                    var queryParams = HttpUtility.ParseQueryString(string.Empty);
                    queryParams["ofertaGuid"] = query.OfferGuid.ToString();

                    // Realiza a requisição, lidando com falhas de comunicação.
                    var response = HttpRetryHelper.Execute(() =>
                    {
                        var request = new HttpRequestMessage(HttpMethod.Get, $"{query.AdmEndpoint}/Oferta?{queryParams}");
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                        return _appHttpClient.Instance.SendAsync(request)
                                                      .GetAwaiter()
                                                      .GetResult();
                    });

                    // A non-success status throws HttpRequestException here, so nothing is cached
                    // for a failed response.
                    response.EnsureSuccessStatusCode();

                    var responseObject = JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    // All four fields are required, matched by exact, case-sensitive name; the
                    // first missing one throws FormatException.
                    if (!responseObject.TryGetValue("sistemaGuid", StringComparison.Ordinal, out var sourceSystem))
                    {
                        throw new FormatException($"Id do sistema da oferta {query.OfferGuid} não encontrada na resposta do servidor.");
                    }

                    if (!responseObject.TryGetValue("sistemaDescricao", StringComparison.Ordinal, out var sourceSystemName))
                    {
                        throw new FormatException($"Nome do sistema da oferta {query.OfferGuid} não encontrada na resposta do servidor.");
                    }

                    if (!responseObject.TryGetValue("tipoMensagemGuid", StringComparison.Ordinal, out var messageType))
                    {
                        throw new FormatException($"Tipo de mensagem da oferta {query.OfferGuid} não encontrada na resposta do servidor.");
                    }

                    if (!responseObject.TryGetValue("tipoMensagemDescricao", StringComparison.Ordinal, out var messageTypeName))
                    {
                        throw new FormatException($"Tipo de mensagem da oferta {query.OfferGuid} não encontrada na resposta do servidor.");
                    }

                    // new Guid throws FormatException if sistemaGuid or tipoMensagemGuid does not
                    // hold a valid Guid string.
                    entity = new MessageOfferModel()
                    {
                        Offer = query.OfferGuid,
                        SourceSystem = new Guid(sourceSystem.Value<string>()),
                        SourceSystemName = sourceSystemName.Value<string>(),
                        MessageType = new Guid(messageType.Value<string>()),
                        MessageTypeName = messageTypeName.Value<string>()
                    };

                    // Offer comes from the query, not the response, so the entity is cached under
                    // the id that was asked for.
                    SetCouchDbAndMemory(entity);

                    return true;
                }
            }

            // Reached only when memory was filled while this thread waited for the lock.
            return entity != null;
        }

        private void SetCouchDbAndMemory(MessageOfferModel entity)
        {
            // When memory already holds this offer, neither store is written.
            if (!_data.ContainsKey(entity.Offer))
            {
                _cacheRepository.AddAsync(entity);
                SetMemory(entity);
            }
        }

        private void SetMemory(MessageOfferModel entity)
        {
            // AddOrUpdate replaces any existing entry for the same offer, so the latest entity
            // wins.
            _data.AddOrUpdate(entity.Offer, entity, (key, value) => entity);
        }
    }
}
