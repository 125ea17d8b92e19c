using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Data.CouchDB.Contracts;
using Telvorix.Core.Infra.Http;

namespace Telvorix.Core.Data.CouchDB
{
    /// <summary>
    /// Every request runs synchronously inside HttpRetryHelper.Execute. Only reading the response
    /// body is awaited.
    /// </summary>
    public class CouchDBContext : ICouchDBContext
    {
        private readonly HttpClient _client;
        private readonly CouchDBContextConfig _config;
        private readonly ConcurrentDictionary<string, IEnumerable<string>> _databasesCache;
        private bool _disposedValue;

        public CouchDBContext(CouchDBContextConfig config)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _client = new HttpClient();

            if(config.EnableAuthentication)
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", config.Base64EncodedAuthenticationString);

            // A zero Timeout means no timeout at all.
            _client.Timeout = config.Timeout == default ? Timeout.InfiniteTimeSpan : config.Timeout;
            _databasesCache = new ConcurrentDictionary<string, IEnumerable<string>>();
        }

        #region Dispose
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if(!_disposedValue)
            {
                if(disposing)
                {
                    if(_client != null)
                        _client.Dispose();
                }
                _disposedValue = true;
            }
        }
        #endregion

        #region Database
        public async Task<IEnumerable<string>> GetDatabases(bool useCache)
        {
            // The "_all_dbs" entry shares this dictionary with the pattern entries stored by the
            // overload below.
            if(useCache && _databasesCache.TryGetValue("_all_dbs", out var databasesCache))
                return databasesCache;

            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                var url = new Uri(Regex.Replace(_config.Servidor.AbsoluteUri, "/$", string.Empty) + "/_all_dbs");
                var result = _client.GetAsync(url).GetAwaiter().GetResult();

                return result;
            }));

            response.EnsureSuccessStatusCode();

            // Strips the brackets and quotes from the JSON array, e.g. ["_users","orders"] gives
            // _users and orders. An empty "[]" gives one empty string.
            var databases = Regex.Replace(await response.Content.ReadAsStringAsync().ConfigureAwait(false), @"(^\[)|("")|(\]\s*$)", string.Empty).Split(new[] { ',' });
            _databasesCache["_all_dbs"] = databases;

            return databases;
        }

        public async Task<IEnumerable<string>> GetDatabases(bool useCache, string pattern, Func<string, bool> predicate)
        {
            // Keyed by pattern only, so a call with another predicate but the same pattern gets
            // the cached result.
            if(useCache && _databasesCache.TryGetValue(pattern, out var databasesCache))
                return _databasesCache[pattern];

            // Where is deferred, so the cached value re-runs the regex and the predicate on every
            // enumeration.
            var databases = (await GetDatabases(useCache).ConfigureAwait(false)).Where(db => Regex.IsMatch(db, pattern) && predicate(db));
            _databasesCache[pattern] = databases;

            return databases;
        }

        public async Task<bool> CreateDatabaseIfNotExistsAsync(string dataBase)
        {
            // Always reads a fresh list, which also refreshes the "_all_dbs" cache.
            var databases = await GetDatabases(false).ConfigureAwait(false);

            if(!databases.Contains(dataBase))
            {
                var url = new Uri($"{_config.Servidor}/{dataBase}");

                var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
                {
                    using(var content = new StringContent(string.Empty, Encoding.UTF8, "application/json"))
                    {
                        var hrq = new HttpRequestMessage(HttpMethod.Put, url);
                        // Asks the server to close the connection after the response, so no
                        // kept-alive connection is reused.
                        hrq.Headers.ConnectionClose = true;
                        return _client.SendAsync(hrq).GetAwaiter().GetResult();
                    }
                }));

                // CouchDB answers 412 when the database already exists. That counts as success, so
                // true is returned even if another caller created it first.
                if(!response.IsSuccessStatusCode && response.StatusCode != System.Net.HttpStatusCode.PreconditionFailed)
                    response.EnsureSuccessStatusCode();
                else
                {
                    _databasesCache.TryRemove("_all_dbs", out _);
                    return true;
                }
            }

            // False only when the name was already in the list.
            return false;
        }

        public async Task<string> DeleteDatabaseAsync(string dataBase)
        {
            var url = GetCommandUrl(dataBase, string.Empty);
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                var hrq = new HttpRequestMessage(HttpMethod.Delete, url);
                hrq.Headers.ConnectionClose = true;
                return _client.SendAsync(hrq).GetAwaiter().GetResult();
            }));

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        #endregion

        #region Requests
        public async Task<string> GetAsync(string command)
        {
            var url = GetCommandUrl(string.Empty, command);
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                var hrq = new HttpRequestMessage(HttpMethod.Get, url);
                hrq.Headers.ConnectionClose = true;
                return _client.SendAsync(hrq).GetAwaiter().GetResult();
            }));

            // A 404 returns null instead of throwing. Any other failure throws.
            if(!response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.NotFound)
                return null;

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public async Task<string> GetAsync(string dataBase, string command)
        {
            var url = GetCommandUrl(dataBase, command);
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                var hrq = new HttpRequestMessage(HttpMethod.Get, url);
                hrq.Headers.ConnectionClose = true;
                return _client.SendAsync(hrq).GetAwaiter().GetResult();
            }));

            if(!response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.NotFound)
                return null;

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public async Task<string> PostAsync(string dataBase, string command, string body)
        {
            var url = GetCommandUrl(dataBase, command);
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                // The body is built inside the lambda, so each run of the lambda sends new
                // content.
                using(var content = new StringContent(body, Encoding.UTF8, "application/json"))
                {
                    var hrq = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
                    hrq.Headers.ConnectionClose = true;
                    return _client.SendAsync(hrq).GetAwaiter().GetResult();
                }
            }));

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        
        public async Task<string> PostIgnoringConflictAsync(string dataBase, string command, string body)
        {
            var url = GetCommandUrl(dataBase, command);
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                using(var content = new StringContent(body, Encoding.UTF8, "application/json"))
                {
                    var hrq = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
                    hrq.Headers.ConnectionClose = true;
                    return _client.SendAsync(hrq).GetAwaiter().GetResult();
                }
            }));

            // A 409 Conflict returns the error body instead of throwing.
            if(!response.IsSuccessStatusCode && response.StatusCode != System.Net.HttpStatusCode.Conflict)
                response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public async Task<string> PutAsync(string dataBase, string command, string body)
        {
            var url = GetCommandUrl(dataBase, command);
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                using(var content = new StringContent(body, Encoding.UTF8, "application/json"))
                {
                    var hrq = new HttpRequestMessage(HttpMethod.Put, url) { Content = content };
                    hrq.Headers.ConnectionClose = true;
                    return _client.SendAsync(hrq).GetAwaiter().GetResult();
                }
            }));

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public async Task<string> DeleteAsync(string dataBase, string id, string rev)
        {
            // CouchDB needs the current revision to delete a document.
            var url = GetCommandUrl(dataBase, $"{id}?rev={rev}");
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                var hrq = new HttpRequestMessage(HttpMethod.Delete, url);
                hrq.Headers.ConnectionClose = true;
                return _client.SendAsync(hrq).GetAwaiter().GetResult();
            }));

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        #endregion

        #region Attachment
        public async Task<string> PutAttachmentAsync(string dataBase, string documentId, string attachment, string revision, byte[] file)
        {
            // The raw bytes are sent with no content type set.
            var url = new Uri($"{_config.Servidor}/{dataBase}/{documentId}/{attachment}?rev={revision}");
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                using(var content = new ByteArrayContent(file))
                {
                    var hrq = new HttpRequestMessage(HttpMethod.Put, url) { Content = content };
                    hrq.Headers.ConnectionClose = true;
                    return _client.SendAsync(hrq).GetAwaiter().GetResult();
                }
            }));

            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public async Task<byte[]> GetAttachmentAsync(string dataBase, string documentId, string attachment)
        {
            var url = new Uri($"{_config.Servidor}/{dataBase}/{documentId}/{attachment}");
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                var hrq = new HttpRequestMessage(HttpMethod.Get, url);
                hrq.Headers.ConnectionClose = true;
                return _client.SendAsync(hrq).GetAwaiter().GetResult();
            }));

            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

            return content;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. The size comes from the
        /// Content-Length header of a HEAD response.
        /// </summary>
        public Task<int> GetAttachmentSizeAsync(string dataBase, string documentId, string attachment)
        {
            var url = new Uri($"{_config.Servidor}/{dataBase}/{documentId}/{attachment}");
            var response = HttpRetryHelper.Execute(() => ExecuteHttp(() =>
            {
                var hrq = new HttpRequestMessage(HttpMethod.Head, url);
                hrq.Headers.ConnectionClose = true;
                return _client.SendAsync(hrq).GetAwaiter().GetResult();
            }));

            response.EnsureSuccessStatusCode();

            return Task.FromResult(int.Parse(response.Content.Headers.GetValues("Content-Length").FirstOrDefault() ?? "0", CultureInfo.InvariantCulture));
        }
        #endregion

        #region Util
        /// <summary>
        /// Walks HttpRequestException, then WebException, then SocketException by type name and
        /// reflected properties. It returns true only for a refused connection.
        /// </summary>
        private static bool VerifyConnectionRefusedFromHttpRequestException(HttpRequestException ex)
        {
            if(ex.InnerException != null && ex.InnerException.GetType().Name == "WebException")
            {
                var wex = ex.InnerException;
                var propInfo = wex.GetType().GetRuntimeProperty("Status");

                if(propInfo != null && (int)propInfo.GetValue(wex) == 2) //WebExceptionStatus.ConnectFailure
                    return VerifyConnectionRefusedFromWebException(wex);
            }

            return false;
        }

        private static bool VerifyConnectionRefusedFromWebException(Exception webException)
        {
            if(webException.InnerException != null && webException.InnerException.GetType().Name == "SocketException")
            {
                var socketEx = webException.InnerException;
                var propInfo = socketEx.GetType().GetRuntimeProperty("SocketErrorCode");

                if(propInfo != null && (int)propInfo.GetValue(socketEx) == 10061) //SocketError.ConnectionRefused
                    return true;
            }

            return false;
        }

        private Uri GetCommandUrl(string dataBase, string command)
        {
            // ("db", "_find") gives "/db/_find". ("", "_uuids") gives "//_uuids", and removing
            // "//" leaves "_uuids".
            var fullCommand = $"/{dataBase}/{command}".Replace("//", string.Empty);

            return new Uri(_config.Servidor + fullCommand);
        }

        private HttpResponseMessage ExecuteHttp(Func<HttpResponseMessage> func)
        {
            try
            {
                return func();
            }
            catch(HttpRequestException ex)
            {
                // Only a refused connection is wrapped. Every other HttpRequestException is
                // rethrown with its original stack.
                var isFirstEx = VerifyConnectionRefusedFromHttpRequestException(ex);

                if(isFirstEx)
                {
                    // Exceção lançada porque a conexão com o CouchDB foi recusada.
                    throw new CouchDBConnectionRefusedException($"Falha de conexão com o CouchDB em '{_config.Servidor}'."
                     + " Verifique se o serviço 'Apache CouchDB' está em execução no servidor indicado.", ex);
                }
                else
                {
                    throw;
                }
            }
        }
        #endregion
    }
}
