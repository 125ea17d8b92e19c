/*
 * Covers payroll event sending in two ways. One goes through IIntegracaoEventosAppService against
 * the shared database and HTTP server. The other calls IntegracaoEventoCommunication directly
 * against a one-request HttpListener that replies with a chosen status and body. The direct path
 * uses the nested Token and Config fakes, so only request and response handling run.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Belvevik.OnPremises.EContador.Domain.Contracts.Builders;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Contracts;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    [Collection("EContador")]
    public class EventosTests
    {
        private readonly EContadorFixture _fixture;

        public EventosTests(EContadorFixture fixture)
        {
            _fixture = fixture;
            EContadorFixture.Reset();
        }

        [Fact]
        public void PayrollEventsAreSent_AndTheirRowsMarkedIntegrated_OrInErrorWhenRefused()
        {
            // Two rows are inserted: a complete one and one with an empty codigo. After Reset they
            // get eventoid 1 and 2 in insertion order.
            EContadorFixture.Sql(@"INSERT INTO belvevikecont.eventos(codigo, descricao, complemento, observacao, tipounidade, tiponatureza, tipo, ativo,
                statusintegradorid, integracaocomandoid) VALUES ('0150', 'Horas extras 50%', '', 'sobre o salário', 1, 2, 1, 1, 0, 1),
                ('', 'Sem código', '', '', 1, 2, 1, 1, 0, 1)");

            _fixture.Get<IIntegracaoEventosAppService>().Execute(CancellationToken.None).Wait();

            var evento = EContadorFixture.Received("eventos").First();
            Assert.Equal("0150", (string) evento["Codigo"]);
            Assert.Equal("Horas extras 50%", (string) evento["Nome"]);
            Assert.True((bool) evento["Ativo"]);
            // Ordering by eventoid puts the complete event's pair first. The row without codigo
            // comes second, and the log query below finds it as eventoid 2.
            Assert.Equal(new[] { new object[] { 0, 1 }, new object[] { 0, 3 } },
                EContadorFixture.Rows("SELECT integracaocomandoid, statusintegradorid FROM belvevikecont.eventos ORDER BY eventoid"));
            Assert.Contains("Requisição inválida: Codigo", (string) EContadorFixture.Rows("SELECT mensagem FROM belvevikecont.integracaolog WHERE eventoid = 2").Single()[0]);
        }

        [Fact]
        public void AnHttpErrorWithoutStatusInItsBodyIsAnError_AndAnEmptyOkIsSuccess()
        {
            // A JSON error body whose message should surface as Message, and an empty 200 that
            // should come back with Status 200.
            var erro = Enviar(500, "{\"message\":\"Falha interna\"}");
            var vazio = Enviar(200, "");

            Assert.Equal(500, erro.Status);
            Assert.Equal("Falha interna", erro.Message);
            Assert.Equal(200, vazio.Status);
        }

        private ApiEventosReponse Enviar(int status, string body)
        {
            // Binding to port 0 lets the OS pick a free port. The TcpListener is stopped at once
            // to release that port for the HttpListener.
            var porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint) porta.LocalEndpoint).Port}/";
            porta.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // Handles only the first request: sets the status, writes the body as UTF-8 and
                // closes the response.
                listener.GetContextAsync().ContinueWith(t =>
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    t.Result.Response.StatusCode = status;
                    t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    t.Result.Response.Close();
                });
                // The using block disposes the listener only after CadastrarOuAtualizar has
                // returned its result.
                return new IntegracaoEventoCommunication(new Token(), new Config(url), _fixture.Get<ILogging>())
                    .CadastrarOuAtualizar("4321", "12345678000199", new ApiEventosRequest());
            }
        }

        private class Token : ITokenService
        {
            public (string tokenContas, string tokenTennatCliente) GetToken(string codigoCrm, string cnpj) => ("token", "tenant");
            public void Clear(string message) { }
        }

        private class Config : IConfigBuilder
        {
            private readonly string _url;
            public Config(string url) => _url = url;
            /// <summary>
            /// Any setting other than UrlApiEContador that the communication asks for gets
            /// "eventos".
            /// </summary>
            public string GetByName(string name) => name == "UrlApiEContador" ? _url : "eventos";
            public string GetLogPath() => null;
            public string GetLog() => null;
            public string GetInstrumentationKey() => null;
            public int TryParse(string name, int defaults) => defaults;
            public int GetLevel() => 0;
            public string GetConfigCriptografado(string name) => null;
        }
    }
}
