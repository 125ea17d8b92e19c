/*
 * Integration test of the sender. Company and user rows pending integration are inserted, one send
 * runs, and the test checks the requests the fixture recorded and the rows left in the database.
 * Reset in the constructor gives each test a clean state, and the shared collection keeps the
 * tests that use the fixture from running in parallel.
 */
using System.Linq;
using System.Threading;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    [Collection("EContador")]
    public class CadastrosBasicosTests
    {
        private readonly EContadorFixture _fixture;

        public CadastrosBasicosTests(EContadorFixture fixture)
        {
            _fixture = fixture;
            // xUnit builds a new instance for each test, so this runs before every one.
            EContadorFixture.Reset();
        }

        [Fact]
        public void PendingCompaniesAndUsersAreSent_RowsMarkedIntegratedWithALogRow()
        {
            // Inserts a company and a user, both with command 1 and situation 0, and allows the
            // user on company 0001. It also inserts the operator's name and e-mail into the source
            // tables.
            EContadorFixture.Sql(
                "INSERT INTO belvevikecont.empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0001', 1, 0)",
                "INSERT INTO belvevikecont.usuario(codigo, integracaocomandoid, situacaoid) VALUES ('OP1', 1, 0)",
                "INSERT INTO belvevikecont.permissaoemp VALUES (1, '0001')",
                "INSERT INTO cbelvevik.proope VALUES ('OP1', 'Maria Contadora', 'senha1')",
                "INSERT INTO cbelvevik.proopecpl VALUES ('OP1', 'maria@boamassa.com.br')");

            // Waits for the send to finish before checking the results.
            _fixture.Get<ISenderAppService>().Execute(CancellationToken.None).Wait();

            var empresa = EContadorFixture.Received("empresa/cadastrar").Single();
            Assert.Equal("0001", (string) empresa["ExternoId"]);
            Assert.Equal("Av Paulista", (string) empresa["Endereco"]);
            Assert.Equal("1133334444", (string) empresa["Telefone"]);
            Assert.Equal("Maria Contadora", (string) EContadorFixture.Received("usuario/cadastrar").Single()["Nome"]);
            // After sending, both rows read command 0 and situation 1.
            Assert.Equal(new object[] { 0, 1 }, EContadorFixture.Rows("SELECT integracaocomandoid, situacaoid FROM belvevikecont.empresa").Single());
            Assert.Equal(new object[] { 0, 1 }, EContadorFixture.Rows("SELECT integracaocomandoid, situacaoid FROM belvevikecont.usuario").Single());
            // One log row is written for each record sent.
            Assert.Equal(2, EContadorFixture.Rows("SELECT * FROM belvevikecont.integracaolog").Count);
        }
    }
}
