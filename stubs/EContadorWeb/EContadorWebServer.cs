// Stand-in for the maker's eContador web API and its Keycloak sign-in server, which can't be had here. It keeps what it
// is sent and answers from it. One HttpListener; a request is routed by the end of its path, so the base addresses in the
// settings only have to point here (e.g. UrlApiContas http://127.0.0.1:5091/auth/token, UrlApiEContador http://127.0.0.1:5091/api/):
//   POST auth/token (form client_credentials: access_token, expires_in 300); POST tenant (Bearer; {codigoCrm, cnpj} -> {token});
//   then Bearer + header Tenant on every call (else 401 "Tenant token inválido"):
//   POST empresa/cadastrar (ExternoId, Nome, CpfCnpj required), empresa/excluir (empty answer), usuario/cadastrar,
//   usuario/excluir (empty answer), contratos (every EmpresaExternoId known: "Contrato cadastrado/atualizado com sucesso!"), documentos (empresa known,
//   Arquivo base64), eventos, funcionarios/cadastrar (empresa known), funcionarios/excluir|afastar|demitir (empresa known; 200 with
//   "Funcionário não encontrado." for an unknown one), previsao-ferias (empresa known),
//   GET notificacoes-rescisao and GET agendamentos-ferias (hand out, once, what was put there), POST agendamentos-ferias/
//   confirmar|anular|excluir and ferias/confirmar (Id of a booking handed out). An unknown empresa answers "Empresa não
//   encontrada", a missing field "Requisição inválida: <field>" (the texts of ResourceEContadorApi.resx).
//   Controls for tests and the README: GET _stub/received (every call kept: {path, tenant, body}),
//   POST _stub/notificacoes-rescisao and _stub/agendamentos-ferias (a JSON array, queued for the GETs), POST _stub/reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace EContadorWeb
{
    public sealed class EContadorWebServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly HashSet<string> _tenants = new HashSet<string>();
        private readonly Dictionary<string, JObject> _empresas = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _funcionarios = new Dictionary<string, JObject>();
        private readonly HashSet<string> _agendamentosEntregues = new HashSet<string>();
        private readonly List<JObject> _received = new List<JObject>();
        private readonly Dictionary<string, JArray> _queued = new Dictionary<string, JArray>();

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
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            Tuple<int, string> reply;
            try
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (_lock)
                    reply = Route(request.HttpMethod, request.Url.AbsolutePath.TrimEnd('/'), request.Headers, body);
            }
            catch (Exception ex)
            {
                reply = Answer(500, ex.Message, request.Url.AbsolutePath);
            }
            var response = context.Response;
            byte[] content = Encoding.UTF8.GetBytes(reply.Item2);
            response.StatusCode = reply.Item1;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        private Tuple<int, string> Route(string method, string path, System.Collections.Specialized.NameValueCollection headers, string body)
        {
            bool Is(string end) => path.EndsWith("/" + end, StringComparison.OrdinalIgnoreCase);
            Tuple<int, string> Answer(int status, string message) => EContadorWebServer.Answer(status, message, path);
            string bearer = (headers["Authorization"] ?? "").Replace("Bearer ", "");

            if (Is("_stub/received")) return Tuple.Create(200, new JArray(_received).ToString());
            if (Is("_stub/reset"))
            {
                _empresas.Clear(); _funcionarios.Clear(); _agendamentosEntregues.Clear(); _received.Clear(); _queued.Clear();
                return Answer(200, null);
            }
            if (path.Contains("/_stub/"))
            {
                _queued[path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant()] = JArray.Parse(body);
                return Answer(200, null);
            }
            if (Is("auth/token"))
            {
                var form = body.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => WebUtility.UrlDecode(p.ElementAtOrDefault(1) ?? ""));
                if (string.IsNullOrEmpty(form.ContainsKey("client_id") ? form["client_id"] : null) ||
                    string.IsNullOrEmpty(form.ContainsKey("client_secret") ? form["client_secret"] : null))
                    return Tuple.Create(401, new JObject { ["error"] = "invalid_client" }.ToString());
                string token = Guid.NewGuid().ToString("N");
                _tokens.Add(token);
                return Tuple.Create(200, new JObject { ["access_token"] = token, ["expires_in"] = 300, ["token_type"] = "Bearer" }.ToString());
            }
            if (!_tokens.Contains(bearer)) return Answer(401, "Token de acesso inválido");

            JToken json = string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
            string Field(JToken o, string name) => (string) (o as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);

            if (Is("tenant"))
            {
                if (string.IsNullOrEmpty(Field(json, "codigoCrm")) || string.IsNullOrEmpty(Field(json, "cnpj")))
                    return Answer(400, "Requisição inválida: codigoCrm, cnpj");
                string tenant = $"tenant-{Field(json, "codigoCrm")}-{Field(json, "cnpj")}-{Guid.NewGuid():N}";
                _tenants.Add(tenant);
                return Tuple.Create(200, new JObject { ["token"] = tenant, ["crm"] = Field(json, "codigoCrm"), ["cnpj"] = Field(json, "cnpj") }.ToString());
            }
            string tenantHeader = headers["Tenant"];
            if (!_tenants.Contains(tenantHeader ?? "")) return Answer(401, "Tenant token inválido");
            _received.Add(new JObject { ["path"] = path, ["tenant"] = tenantHeader, ["body"] = json });

            string empresa = Field(json, "EmpresaExternoId");
            string funcionario = $"{empresa}/{Field(json, "ExternoId")}";
            if (method == "GET")
            {
                string key = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();
                var queued = _queued.ContainsKey(key) ? _queued[key] : new JArray();
                _queued.Remove(key);
                foreach (var item in queued) _agendamentosEntregues.Add(Field(item, "id") ?? "");
                return Tuple.Create(200, queued.ToString());
            }
            if (Is("empresa/cadastrar"))
            {
                var missing = new[] { "ExternoId", "Nome", "CpfCnpj" }.Where(f => string.IsNullOrWhiteSpace(Field(json, f))).ToList();
                if (missing.Any()) return Answer(400, "Requisição inválida: " + string.Join(", ", missing));
                _empresas[Field(json, "ExternoId")] = (JObject) json;
                return Answer(200, null);
            }
            if (Is("empresa/excluir"))
            {
                _empresas.Remove(Field(json, "ExternoId") ?? "");
                return Tuple.Create(200, "");
            }
            if (Is("usuario/cadastrar"))
                return string.IsNullOrWhiteSpace(Field(json, "ExternoId")) || string.IsNullOrWhiteSpace(Field(json, "Nome"))
                    ? Answer(400, "Requisição inválida: ExternoId, Nome") : Answer(200, null);
            if (Is("usuario/excluir")) return Tuple.Create(200, "");
            if (Is("contratos"))
                return ((json as JObject)?.GetValue("Contratos", StringComparison.OrdinalIgnoreCase) ?? new JArray())
                    .All(c => _empresas.ContainsKey(Field(c, "EmpresaExternoId") ?? ""))
                    ? Tuple.Create(200, "Contrato cadastrado/atualizado com sucesso!") : Answer(400, "Empresa não encontrada");
            if (Is("ferias/confirmar") || Is("agendamentos-ferias/confirmar") || Is("agendamentos-ferias/anular") || Is("agendamentos-ferias/excluir"))
                return _agendamentosEntregues.Contains(Field(json, "Id") ?? "") ? Answer(200, null) : Answer(404, "Agendamento não encontrado");
            if (Is("eventos"))
                return string.IsNullOrWhiteSpace(Field(json, "Codigo")) ? Answer(400, "Requisição inválida: Codigo") : Answer(200, null);
            if (!_empresas.ContainsKey(empresa ?? "")) return Answer(400, "Empresa não encontrada");
            if (Is("funcionarios/excluir") || Is("funcionarios/afastar") || Is("funcionarios/demitir"))
            {
                if (!_funcionarios.ContainsKey(funcionario)) return Answer(200, "Funcionário não encontrado.");
                if (Is("funcionarios/excluir")) _funcionarios.Remove(funcionario);
                return Answer(200, null);
            }
            if (Is("documentos"))
            {
                try { Convert.FromBase64String(Field(json, "Arquivo") ?? ""); }
                catch (FormatException) { return Answer(400, "Requisição inválida: Arquivo"); }
                return Answer(200, null);
            }
            if (Is("funcionarios/cadastrar")) _funcionarios[funcionario] = (JObject) json;
            else if (!Is("previsao-ferias")) return Answer(404, "Recurso não encontrado: " + path);
            return Answer(200, null);
        }

        // A refusal (status >= 400) has the eContador API's error body, which 043's Api*Response models read.
        private static Tuple<int, string> Answer(int status, string message, string path) =>
            Tuple.Create(status, (message == null ? new JObject() : status < 400 ? new JObject { ["message"] = message } : new JObject
            {
                ["timestamp"] = DateTime.Now.ToString("o"), ["status"] = status,
                ["error"] = new System.Net.Http.HttpResponseMessage((HttpStatusCode) status).ReasonPhrase, ["message"] = message, ["path"] = path
            }).ToString());
    }
}
