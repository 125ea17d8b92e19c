// Stand-in for the maker's web services that AnalirLight calls, on HttpListener (127.0.0.1):
// the declaration API (api/declaracao/), the user API (api/usuario/) and the OpenID Connect sign-in
// server (identity/connect/...). It keeps what it is sent and answers from it; tests host it in-process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AnalirWeb
{
    public class AnalirWebServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, JObject> _users = new ConcurrentDictionary<string, JObject>();
        private readonly ConcurrentDictionary<string, string> _codes = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();

        public AnalirWebServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The login the next authorize request signs in, as a user would on the sign-in page.</summary>
        public string SignedInUser { get; set; }

        /// <summary>When set, uploads are refused with 500.</summary>
        public bool RefuseUploads { get; set; }

        public int PermittedAnoExercicio { get; set; }

        /// <summary>Taxpayer data received by ImportacaoContribuinteSync, with the login of the Bearer token.</summary>
        public List<JObject> Imported { get; } = new List<JObject>();

        public int UploadAttempts;

        public List<string> Revoked { get; } = new List<string>();

        public void AddUser(string login, string numeroCol, string proemp, int tipoUsuarioId, bool temModuloAnalir)
        {
            _users[login] = new JObject
            {
                ["Login"] = login, ["CodigoCol"] = numeroCol, ["proemp"] = proemp,
                ["TipoUsuarioId"] = tipoUsuarioId, ["TemModuloAnalir"] = temModuloAnalir
            };
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { Answer(context, 500, new JObject { ["error"] = e.Message }); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            if (path.StartsWith("/identity/connect/"))
            {
                Identity(context, path.Substring("/identity/connect/".Length), body);
                return;
            }

            var auth = request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !_accessTokens.TryGetValue(auth.Substring(7), out var login))
            {
                Answer(context, 401, new JObject { ["error"] = "unauthorized" });
                return;
            }

            switch (path)
            {
                case "/api/declaracao/importacaocontribuintesync":
                    System.Threading.Interlocked.Increment(ref UploadAttempts);
                    if (RefuseUploads)
                    {
                        Answer(context, 500, new JObject { ["success"] = false });
                        return;
                    }
                    var contribuinte = JObject.Parse(body);
                    contribuinte["Login"] = login;
                    lock (Imported)
                    {
                        Imported.RemoveAll(c => SameDeclaracao(c, contribuinte["CPF"], contribuinte["AnoExercicio"]));
                        Imported.Add(contribuinte);
                    }
                    Answer(context, 200, new JObject { ["success"] = true });
                    return;
                case "/api/declaracao/deletedeclaracaoarquivo":
                    var declaracao = JObject.Parse(body);
                    int removed;
                    lock (Imported)
                        removed = Imported.RemoveAll(c => SameDeclaracao(c, declaracao["Cpf"], declaracao["AnoExercicio"]));
                    Answer(context, 200, new JObject { ["success"] = removed > 0, ["data"] = new JObject { ["Value"] = declaracao["ArquivoNome"] } });
                    return;
                case "/api/declaracao/declaracao/getall":
                    lock (Imported)
                        Answer(context, 200, new JArray(Imported.Select(c => new JObject
                        {
                            ["Nome"] = c["Nome"], ["Cpf"] = c["CPF"], ["AnoExercicio"] = c["AnoExercicio"],
                            ["Email"] = c["Email"], ["NumReciboTransmitido"] = c["NumReciboTransmitido"]
                        })));
                    return;
                case "/api/declaracao/getpermittedanoexercicio":
                    Answer(context, 200, new JObject { ["success"] = true, ["data"] = new JObject { ["Value"] = PermittedAnoExercicio } });
                    return;
                case "/api/usuario/usuarioanalir":
                    Answer(context, 200, _users[login]);
                    return;
            }
            Answer(context, 404, new JObject { ["error"] = "not found" });
        }

        private void Identity(HttpListenerContext context, string endpoint, string body)
        {
            var query = context.Request.QueryString;
            var form = ParseForm(body);
            switch (endpoint)
            {
                case "authorize":
                    // Unlike an OpenID Connect server, this authorize endpoint ignores client_id,
                    // scope and response_type and never checks redirect_uri. It issues a code at
                    // once for SignedInUser, even when that is null, which the token endpoint then
                    // rejects.
                    var code = Guid.NewGuid().ToString("N");
                    _codes[code] = SignedInUser;
                    context.Response.Redirect(query["redirect_uri"] + "?code=" + code + "&state=" + query["state"]);
                    context.Response.Close();
                    return;
                case "token":
                    string login = null;
                    // No client authentication is checked here, and the code grant does not
                    // compare redirect_uri. An OAuth 2.0 server checks both.
                    var granted = form["grant_type"] == "authorization_code"
                        ? _codes.TryRemove(form["code"] ?? "", out login)
                        : form["grant_type"] == "refresh_token" && _refreshTokens.TryRemove(form["refresh_token"] ?? "", out login);
                    if (!granted || login == null || !_users.ContainsKey(login))
                    {
                        Answer(context, 400, new JObject { ["error"] = "invalid_grant" });
                        return;
                    }
                    var refreshToken = Guid.NewGuid().ToString("N");
                    var accessToken = Jwt(login);
                    _refreshTokens[refreshToken] = login;
                    _accessTokens[accessToken] = login;
                    Answer(context, 200, new JObject
                    {
                        ["access_token"] = accessToken, ["id_token"] = accessToken, ["refresh_token"] = refreshToken,
                        ["token_type"] = "Bearer", ["expires_in"] = 3600
                    });
                    return;
                case "revocation":
                    _refreshTokens.TryRemove(form["token"] ?? "", out _);
                    lock (Revoked)
                        Revoked.Add(form["token"]);
                    Answer(context, 200, new JObject());
                    return;
                case "userinfo":
                    var auth = context.Request.Headers["Authorization"] ?? "";
                    if (auth.StartsWith("Bearer ") && _accessTokens.TryGetValue(auth.Substring(7), out var user))
                        Answer(context, 200, new JObject { ["sub"] = user, ["login"] = user });
                    else
                        Answer(context, 401, new JObject { ["error"] = "invalid_token" });
                    return;
            }
            Answer(context, 404, new JObject { ["error"] = "not found" });
        }

        // (System.Web's HttpUtility is not used: under Mono it swaps the process's configuration for web.config.)
        private static NameValueCollection ParseForm(string body)
        {
            var form = new NameValueCollection();
            foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2)))
                form[Uri.UnescapeDataString(pair[0].Replace('+', ' '))] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "";
            return form;
        }

        private static bool SameDeclaracao(JObject c, JToken cpf, JToken ano)
        {
            return (string)c["CPF"] == (string)cpf && (int)c["AnoExercicio"] == (int)ano;
        }

        // An unsigned JWT carrying the claims the client reads.
        private string Jwt(string login)
        {
            var user = _users[login];
            var payload = new JObject
            {
                ["sub"] = login, ["login"] = login, ["numerocol"] = user["CodigoCol"], ["proemp"] = user["proemp"],
                ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(), ["jti"] = Guid.NewGuid().ToString("N")
            };
            // The token uses alg none with an empty signature, so a client that validates
            // signatures would reject it, as it would reject any unsigned token.
            return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(payload.ToString(Formatting.None)) + ".";
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static void Answer(HttpListenerContext context, int status, JToken json)
        {
            var bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
