// Stand-in for the maker's central Integra servers (identity server, adm API, postman API), which can't be had here.
// It keeps what it is sent and answers from it. One HttpListener; a request is routed by the end of its path, so any base
// address in the settings works (e.g. http://127.0.0.1:5080/connect/token, http://127.0.0.1:5080/adm, http://127.0.0.1:5080/postman):
//   identity: GET connect/authorize?redirect_uri&state&login_hint&col (the sign-in page's work: redirects to
//             redirect_uri#code=..&state=..), POST connect/token (client_credentials, authorization_code, refresh_token;
//             HS256 JWTs carrying sub and Col, expires_in 3600), POST connect/revocation (forgets a refresh token);
//   adm (Bearer): POST/GET Maquina, POST Oferta {ofertaGuid, sistemaGuid, sistemaDescricao, tipoMensagemGuid,
//             tipoMensagemDescricao} / GET Oferta?ofertaGuid, PUT/GET queue [{PluginQueue, ProcessarFila}],
//             GET sastoken (a SAS URI of container telvorix-integra-log in the storage account given: azurite by default);
//   postman (Bearer): POST upload (keeps each post, one result per protocol; a post of an unknown offer is refused),
//             GET download?numeroCol&maquinaGuid (hands out, once, the posts queued for that machine or for any);
//   controls for tests and the README: GET _stub/uploads (the kept posts, with Texto = the data decompressed),
//             POST _stub/download {MaquinaGuid?, Posts:[{..., Texto?}]} (queues posts; Texto becomes gzip Data),
//             POST _stub/upload-error {status, message} (upload answers that error; status 0 ends it).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IntegraWeb
{
    public sealed class IntegraWebServer : IDisposable
    {
        private const int ExpiresIn = 3600;
        private static readonly byte[] SigningKey = Encoding.UTF8.GetBytes("IntegraWeb stand-in signing key");
        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _storageConnectionString;
        private readonly Dictionary<string, JObject> _codes = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _refreshTokens = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _machines = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _offers = new Dictionary<string, JObject>();
        private readonly List<JObject> _uploads = new List<JObject>();
        private readonly List<KeyValuePair<string, JObject>> _downloads = new List<KeyValuePair<string, JObject>>();
        private JArray _queues = new JArray();
        private int _uploadErrorStatus;
        private string _uploadErrorMessage;

        public IntegraWebServer(string storageConnectionString = "UseDevelopmentStorage=true")
        {
            _storageConnectionString = storageConnectionString;
        }

        public void Start(string prefix)
        {
            _listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) when (!_listener.IsListening) { return; }
                catch (HttpListenerException) { continue; }
                Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            Reply reply;
            try
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (_lock)
                    reply = Route(request.HttpMethod, path, request.QueryString, request.Headers["Authorization"], body);
            }
            catch (Exception ex)
            {
                reply = Error(500, ex.Message);
            }
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {request.Url.PathAndQuery} -> {reply.Status}");

            HttpListenerResponse response = context.Response;
            byte[] content = Encoding.UTF8.GetBytes(reply.Content);
            response.StatusCode = reply.Status;
            if (reply.Location != null)
                response.RedirectLocation = reply.Location;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        private Reply Route(string method, string path, NameValueCollection query, string authorization, string body)
        {
            bool Is(string end) => path.EndsWith("/" + end, StringComparison.OrdinalIgnoreCase);
            bool get = method == "GET";

            if (Is("connect/authorize")) return Authorize(query);
            if (Is("connect/token")) return Token(Form(body));
            if (Is("connect/revocation"))
            {
                _refreshTokens.Remove(Get(Form(body), "token") ?? string.Empty);
                return Json(200, new JObject());
            }
            if (Is("_stub/uploads")) return Json(200, new JArray(_uploads));
            if (Is("_stub/download")) return QueueDownload(JObject.Parse(body));
            if (Is("_stub/upload-error"))
            {
                JObject error = JObject.Parse(body);
                _uploadErrorStatus = (int?)error["status"] ?? 0;
                _uploadErrorMessage = (string)error["message"];
                return Json(200, error);
            }

            if (!Authorized(authorization)) return Error(401, "Token de acesso inválido ou expirado.");

            if (Is("Maquina"))
            {
                if (get) return Json(200, new JArray(_machines.Values));
                JObject machine = JObject.Parse(body);
                _machines[Key((string)machine["id"])] = machine;
                return Json(200, machine);
            }
            if (Is("Oferta"))
            {
                if (get)
                    return _offers.TryGetValue(Key(query["ofertaGuid"]), out JObject found)
                        ? Json(200, found) : Error(404, $"Oferta {query["ofertaGuid"]} não encontrada.");
                JObject offer = JObject.Parse(body);
                _offers[Key((string)offer["ofertaGuid"])] = offer;
                return Json(200, offer);
            }
            if (Is("queue"))
            {
                if (!get) _queues = JArray.Parse(body);
                return Json(200, _queues);
            }
            if (Is("sastoken")) return SasToken();
            if (Is("upload")) return Upload(JObject.Parse(body));
            if (Is("download")) return Download(query);
            return Error(404, $"{method} {path} não existe.");
        }

        private Reply Authorize(NameValueCollection query)
        {
            // Neither client_id nor response_type is read, and any redirect_uri is accepted. An
            // OAuth authorization server instead checks the client and its registered redirect
            // URIs before it issues a code.
            string redirect = query["redirect_uri"];
            if (string.IsNullOrEmpty(redirect)) return Error(400, "redirect_uri não informado.");
            string state = Uri.EscapeDataString(query["state"] ?? string.Empty);
            if (string.IsNullOrEmpty(query["login_hint"]) || string.IsNullOrEmpty(query["col"]))
                return new Reply(302, string.Empty, $"{redirect}#error=login_required&state={state}");

            string code = NewKey();
            _codes[code] = new JObject { ["sub"] = query["login_hint"], ["Col"] = query["col"] };
            return new Reply(302, string.Empty, $"{redirect}#code={code}&scope={Uri.EscapeDataString(query["scope"] ?? string.Empty)}&state={state}");
        }

        private Reply Token(Dictionary<string, string> form)
        {
            string clientId = Get(form, "client_id");
            if (string.IsNullOrEmpty(clientId)) return OAuthError("invalid_client");

            JObject user;
            string refreshToken = null;
            switch (Get(form, "grant_type"))
            {
                case "client_credentials":
                    // Any non-empty client_secret is accepted. An identity server would compare it
                    // with the secret registered for the client.
                    if (string.IsNullOrEmpty(Get(form, "client_secret"))) return OAuthError("invalid_client");
                    user = new JObject();
                    break;
                case "authorization_code":
                    // The code is not tied to the client or the redirect_uri that asked for it, so
                    // any client_id can redeem it, once. OAuth authorization codes are bound to
                    // both.
                    string code = Get(form, "code") ?? string.Empty;
                    if (!_codes.TryGetValue(code, out user)) return OAuthError("invalid_grant");
                    _codes.Remove(code);
                    _refreshTokens[refreshToken = NewKey()] = user;
                    break;
                case "refresh_token":
                    refreshToken = Get(form, "refresh_token") ?? string.Empty;
                    // Refresh tokens here never expire and are not bound to a client. A token
                    // stays valid until connect/revocation removes it.
                    if (!_refreshTokens.TryGetValue(refreshToken, out user)) return OAuthError("invalid_grant");
                    break;
                default:
                    return OAuthError("unsupported_grant_type");
            }

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new JObject(user) { ["client_id"] = clientId, ["scope"] = Get(form, "scope"), ["iat"] = now, ["exp"] = now + ExpiresIn };
            var token = new JObject { ["access_token"] = Jwt(claims), ["expires_in"] = ExpiresIn, ["token_type"] = "Bearer" };
            if (refreshToken != null)
                token["refresh_token"] = refreshToken;
            return Json(200, token);
        }

        private Reply SasToken()
        {
            CloudBlobContainer container = CloudStorageAccount.Parse(_storageConnectionString)
                .CreateCloudBlobClient().GetContainerReference("telvorix-integra-log");
            container.CreateIfNotExists();
            string sas = container.GetSharedAccessSignature(new SharedAccessBlobPolicy
            {
                Permissions = SharedAccessBlobPermissions.Read | SharedAccessBlobPermissions.Write |
                              SharedAccessBlobPermissions.Create | SharedAccessBlobPermissions.List,
                SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddHours(1)
            });
            return Json(200, container.Uri + sas);
        }

        private Reply Upload(JObject upload)
        {
            if (_uploadErrorStatus != 0) return Error(_uploadErrorStatus, _uploadErrorMessage ?? "Falha no servidor.");

            var results = new JArray();
            foreach (JObject post in upload["Posts"] ?? new JArray())
            {
                Guid protocol = (Guid?)post["Protocolo"] ?? Guid.NewGuid();
                bool known = _offers.ContainsKey(Key((string)post["OfertaGuid"]));
                Guid postGuid = known ? Guid.NewGuid() : Guid.Empty;
                if (known)
                    _uploads.Add(new JObject(post)
                    {
                        ["Numerocol"] = upload["Numerocol"],
                        ["MaquinaGuid"] = upload["MaquinaGuid"],
                        ["PostGuid"] = postGuid,
                        ["Protocolo"] = protocol,
                        ["Texto"] = Text(post)
                    });
                results.Add(new JObject
                {
                    ["PostGuid"] = postGuid,
                    ["Protocolo"] = protocol,
                    ["Success"] = known,
                    ["ErrorMessage"] = known ? null : $"Oferta {post["OfertaGuid"]} não encontrada."
                });
            }
            return Json(200, new JObject { ["Success"] = true, ["Data"] = new JObject { ["Value"] = results } });
        }

        private Reply Download(NameValueCollection query)
        {
            string machine = Key(query["maquinaGuid"]);
            var posts = _downloads.Where(d => d.Key == string.Empty || d.Key == machine).ToList();
            _downloads.RemoveAll(posts.Contains);
            return Json(200, new JObject { ["NumeroCol"] = query["numeroCol"], ["Posts"] = new JArray(posts.Select(d => d.Value)) });
        }

        private Reply QueueDownload(JObject queued)
        {
            string machine = Key((string)queued["MaquinaGuid"]);
            foreach (JObject post in queued["Posts"] ?? new JArray())
            {
                post["PostGuid"] = post["PostGuid"] ?? Guid.NewGuid();
                post["Protocolo"] = post["Protocolo"] ?? Guid.NewGuid();
                post["DataHoraCriacao"] = post["DataHoraCriacao"] ?? DateTime.Now;
                if (post["Texto"] != null && post["Data"] == null)
                {
                    var output = new MemoryStream();
                    using (var gzip = new GZipStream(output, CompressionLevel.Fastest))
                    {
                        byte[] text = Encoding.UTF8.GetBytes((string)post["Texto"]);
                        gzip.Write(text, 0, text.Length);
                    }
                    post["Data"] = output.ToArray();
                    post["Compressao"] = "gzip";
                    post.Remove("Texto");
                }
                _downloads.Add(new KeyValuePair<string, JObject>(machine, post));
            }
            return Json(200, queued);
        }

        private static string Text(JObject post)
        {
            if (post["Data"] == null || post["Data"].Type == JTokenType.Null) return null;
            byte[] data = Convert.FromBase64String((string)post["Data"]);
            if ((string)post["Compressao"] != "gzip") return Encoding.UTF8.GetString(data);
            using (var reader = new StreamReader(new GZipStream(new MemoryStream(data), CompressionMode.Decompress), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static string Jwt(JObject claims)
        {
            string signed = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." +
                            Base64Url(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
            return signed + "." + Sign(signed);
        }

        private static bool Authorized(string authorization)
        {
            string[] parts = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7).Split('.') : new string[0];
            if (parts.Length != 3 || Sign(parts[0] + "." + parts[1]) != parts[2]) return false;
            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload += new string('=', (4 - payload.Length % 4) % 4);
            return (long)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static string Sign(string text)
        {
            using (var hmac = new HMACSHA256(SigningKey))
                return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static string NewKey() => Base64Url(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());

        private static string Key(string id) => Guid.TryParse(id, out Guid guid) ? guid.ToString() : id ?? string.Empty;

        private static Dictionary<string, string> Form(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string[] pair in body.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2)))
                form[Decode(pair[0])] = pair.Length > 1 ? Decode(pair[1]) : string.Empty;
            return form;
        }

        private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        private static string Get(Dictionary<string, string> form, string key) => form.TryGetValue(key, out string value) ? value : null;

        private static Reply Json(int status, JToken content) => new Reply(status, content.ToString(Formatting.None), null);

        private static Reply Error(int status, string message) =>
            Json(status, new JObject { ["Success"] = false, ["Errors"] = new JArray(new JObject { ["Message"] = message }) });

        private static Reply OAuthError(string error) => Json(400, new JObject { ["error"] = error });

        private struct Reply
        {
            public Reply(int status, string content, string location)
            {
                Status = status;
                Content = content;
                Location = location;
            }

            public int Status { get; }
            public string Content { get; }
            public string Location { get; }
        }
    }
}
