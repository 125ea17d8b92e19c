using System.Linq;
using System.Threading;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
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
            EContadorFixture.Sql(@"INSERT INTO belvevikecont.eventos(codigo, descricao, complemento, observacao, tipounidade, tiponatureza, tipo, ativo,
                statusintegradorid, integracaocomandoid) VALUES ('0150', 'Horas extras 50%', '', 'sobre o salário', 1, 2, 1, 1, 0, 1),
                ('', 'Sem código', '', '', 1, 2, 1, 1, 0, 1)");

            _fixture.Get<IIntegracaoEventosAppService>().Execute(CancellationToken.None).Wait();

            var evento = EContadorFixture.Received("eventos").First();
            Assert.Equal("0150", (string) evento["Codigo"]);
            Assert.Equal("Horas extras 50%", (string) evento["Nome"]);
            Assert.True((bool) evento["Ativo"]);
            Assert.Equal(new[] { new object[] { 0, 1 }, new object[] { 0, 3 } },
                EContadorFixture.Rows("SELECT integracaocomandoid, statusintegradorid FROM belvevikecont.eventos ORDER BY eventoid"));
            Assert.Contains("Requisição inválida: Codigo", (string) EContadorFixture.Rows("SELECT mensagem FROM belvevikecont.integracaolog WHERE eventoid = 2").Single()[0]);
        }
    }
}
