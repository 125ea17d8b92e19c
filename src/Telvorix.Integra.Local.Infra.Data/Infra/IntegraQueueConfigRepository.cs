using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Domain.Models;
using Telvorix.Core.Infra.Http;
using Telvorix.Core.Infra.Http.Contracts;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    /// <summary>
    /// Repositório de consulta (local) e atualização da configuração (remoto) de processamento das filas.
    /// </summary>
    public class IntegraQueueConfigRepository : IIntegraQueueConfigRepository, IQueryHandler<QueueQueryModel, bool>
    {
        /// <summary>
        /// 300 * 60 = 18000 seconds, so an unflagged cache is reloaded after 5 hours.
        /// </summary>
        private const long CacheExpiresInSeconds = 300 * 60;
        private readonly IAppHttpClient _appHttpClient;
        private readonly IIntegraLogger _logger;
        private readonly IJwtTokenManager _jwtTokenManager;
        private readonly WebApiRequest _webApiRequest;
        private DateTime? _cacheIssueDateTime;
        /// <summary>
        /// Keys are "plugin-" plus the server's PluginQueue; entries are added or overwritten,
        /// never removed, so a queue the server stops returning keeps its last value.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _queues = new ConcurrentDictionary<string, bool>();
        private readonly object _queuelock = new object();
        /// <summary>
        /// True at construction so the first Handle call loads the cache.
        /// </summary>
        private bool _updateCache = true;

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="appHttpClient">Contrato do cliente Http.</param>
        /// <param name="logger">Serviço de log.</param>
        /// <param name="jwtTokenManager">Contrato do gerenciador do token de acesso JWT.</param>
        /// <param name="webApiRequest">Modelo encapsulador dos dados de acesso a API do ADM.</param>
        public IntegraQueueConfigRepository(IAppHttpClient appHttpClient, IIntegraLogger logger, IJwtTokenManager jwtTokenManager, WebApiRequest webApiRequest)
        {
            _appHttpClient = appHttpClient ?? throw new ArgumentNullException(nameof(appHttpClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _jwtTokenManager = jwtTokenManager ?? throw new ArgumentNullException(nameof(jwtTokenManager));
            _webApiRequest = webApiRequest ?? throw new ArgumentNullException(nameof(webApiRequest));
        }

        /// <summary>
        /// Indica se deve processar ou não a fila.
        /// </summary>
        /// <param name="query">Modelo que contém o nome da fila</param>
        /// <returns>Verdadeiro para processar a fila</returns>
        public bool Handle(QueueQueryModel query)
        {
            if (query is null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            // Tracks whether this call already reloaded, so a missing queue causes at most one
            // extra reload.
            bool updateCacheInCurrentCall = false;

            // The queue named exactly "plugin" is always processed, without touching the cache.
            if (query.QueueName == "plugin")
            {
                return true;
            }

            // Se existe uma requisição que sinaliza para atualizar ou se o cache seja invalido o repositório atualizará o conteúdo do cache
            if (_updateCache || !CacheIsValid())
            {
                // Errors from the token, the HTTP call or a non-success status propagate to the
                // caller.
                UpdateCache(_webApiRequest.JwtTokenOptions, _webApiRequest.AdmEndpoint);
                updateCacheInCurrentCall = true;
            }

            if (_queues.TryGetValue(query.QueueName, out bool processarFila))
            {
                return processarFila;
            }

            // Se ainda não foi atualizado o cache na chamada atual o repositório ira atualizar e tentará novamente a consulta na fila
            if (!updateCacheInCurrentCall)
            {
                UpdateCache(_webApiRequest.JwtTokenOptions, _webApiRequest.AdmEndpoint);
                if (_queues.TryGetValue(query.QueueName, out processarFila))
                {
                    return processarFila;
                }
            }

            // A queue still unknown after a reload is not processed.
            _logger.Error(GetType().Name, "Configuração da fila não encontrada no cache...");
            return false;
        }

        /// <summary>
        /// Define que o cache deve ser atualizado, a atualização ocorrerá na próxima chamada.
        /// </summary>
        public void FlagUpdateCache()
        {
            // Only sets the flag; the reload happens in the next Handle call.
            _updateCache = true;
        }

        private void UpdateCache(JwtTokenOptions jwtTokenOptions, Uri admEndpoint)
        {
            _logger.Debug(GetType().Name, "Atualizando cache das configurações das filas a partir da web API...");

            // Serializes reloads; concurrent Handle calls may each reload in turn, and reads of
            // _queues are not blocked.
            lock (_queuelock)
            {
                // One token per reload, reused by every retry attempt.
                var accessToken = _jwtTokenManager.GetToken(jwtTokenOptions).GetAwaiter().GetResult();
                _logger.Debug(GetType().Name, "Consultando servidor...");

                // Chamada à Api para obter no servidor as filas  que devem ser processadas
                HttpResponseMessage webResponse = HttpRetryHelper.Execute(() =>
                {
                    // A new request per attempt because an HttpRequestMessage cannot be sent
                    // twice.
                    var request = new HttpRequestMessage(HttpMethod.Get, $"{admEndpoint}/queue");
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                    return _appHttpClient.Instance.SendAsync(request).GetAwaiter().GetResult();
                });
                // A non-success status throws, leaving the cache contents, timestamp and flag
                // unchanged.
                webResponse.EnsureSuccessStatusCode();

                IEnumerable<QueueModel> queues = JsonConvert.DeserializeObject<IEnumerable<QueueModel>>(
                    webResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult()
                );

                foreach (var queue in queues)
                {
                    _queues.AddOrUpdate($"plugin-{queue.PluginQueue}", queue.ProcessarFila, (key, oldValue) => queue.ProcessarFila);
                }

                // Atualiza os metadados do cache com a nova data/hora e a flag para não atualizar o cache novamente
                _cacheIssueDateTime = DateTime.UtcNow;
                _updateCache = false;
            }
        }

        private bool CacheIsValid()
        {
            if (_cacheIssueDateTime.HasValue)
            {
                // Valid while younger than 18000 s: issued 4 h 59 min ago is still valid, 5 h ago
                // triggers a reload.
                return DateTime.UtcNow.Subtract(_cacheIssueDateTime.Value).TotalSeconds < CacheExpiresInSeconds;
            }

            // Never loaded counts as expired.
            return false;
        }
    }
}
