/*
 * Integration tests for sending employees and contracts to the API. Each test seeds a work
 * schedule through _gps and local database rows, then runs application services resolved from the
 * shared fixture. It then checks the calls the web server kept and the situacaoid left in the
 * tables. xUnit builds a new instance for every test, so the constructor reseeds employee 000123
 * of empresa 0001 with one pending contract each time, and Dispose releases what _gps wrote.
 */
using System;
using System.Linq;
using System.Threading;
using Belvevik.Folha.Tests;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    /// <summary>
    /// Tests in the EContador collection share one fixture and do not run in parallel, which
    /// matters because they reset and reuse the same database and web server state.
    /// </summary>
    [Collection("EContador")]
    public class FuncionariosTests : IDisposable
    {
        private readonly EContadorFixture _fixture;
        private readonly Gps _gps = new Gps();

        /// <summary>
        /// Only the fields the assertions depend on are set; the employee's row reaches the jornada
        /// through its JornadaCodigo, and the jornada reaches the horario through HorariosSegunda.
        /// </summary>
        public class Jornada { public string EmpresaCodigo { get; set; } public string JornadaCodigo { get; set; } public string HorariosSegunda { get; set; } public string TipoSabado { get; set; } public string TipoDomingo { get; set; } }

        public class Horario { public string HorarioCodigo { get; set; } public string Entrada { get; set; } public string SaidaAlmoco { get; set; } public string RetornoAlmoco { get; set; } public string Saida { get; set; } }

        public FuncionariosTests(EContadorFixture fixture)
        {
            _fixture = fixture;
            // Reset comes before any row is written, so the calls and rows each test reads back
            // are only its own.
            EContadorFixture.Reset();
            // The jornada J01 points its Monday at horario H1 (08:00 to 17:00 with a 12:00 to
            // 13:00 lunch), which is where the Horarios values asserted below come from.
            _gps.Gravar("GPSJORNSEMANAL.BTR", "GPSJORNSEMANAL.DIR", new Jornada { EmpresaCodigo = "0001", JornadaCodigo = "J01", HorariosSegunda = "H1", TipoSabado = "1", TipoDomingo = "1" })
                .Gravar("GPSHORAR.BTR", "GPSHORAR.DIR", new Horario { HorarioCodigo = "H1", Entrada = "08:00", SaidaAlmoco = "12:00", RetornoAlmoco = "13:00", Saida = "17:00" });
            // Points proempconfig at the paths _gps wrote to, then inserts one empresa, one
            // employee with its payroll data, the complementary row naming jornada J01, and one
            // contract, all with integracaocomandoid 1 and situacaoid 0.
            EContadorFixture.Sql(
                $"UPDATE belvevikecont.proempconfig SET enderecologicoproemp = '{_gps.Proemp}', enderecologicobelvevikwin = '{_gps.BelvevikWin}'",
                "INSERT INTO belvevikecont.empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0001', 1, 0)",
                "INSERT INTO belvevikecont.funcionarios(empresacodigo, funcionariocodigo, integracaocomandoid, situacaoid) VALUES ('0001', '000123', 1, 0)",
                @"INSERT INTO cproemp50folha.folgpsfuncionario(empresacodigo, funcionariocodigo, divisaorh, admissaodata, nascimentodata, cpfnumero,
                  funcionarionome, carteiraprofnumerose, enderecotipologradou, endereconomelogradou, telefoneddd, telefonenumero, condicao, horasbasemes)
                  VALUES ('0001', '000123', '001002003', '20200302', '19900115', '12345678909', 'João da Silva', '1234567-00123', 'Rua', 'das Flores',
                  '11', '99998888', '0', '220')",
                "INSERT INTO cproemp50folha.folgpsfunccompl VALUES ('0001', '000123', 'SP', '', 'J01')",
                @"INSERT INTO belvevikecont.contratos(empresacodigo, funcionariocodigo, tipodecontrato, vencimento, prorrogacao, integracaocomandoid, situacaoid)
                  VALUES ('0001', '000123', 1, '2020-04-01', '2020-05-31', 1, 0)");
        }

        [Fact]
        public void PendingEmployeesThenContractsAreSent_WithTheWorkScheduleFromBtrieve()
        {
            // The sending service runs first because the web server refuses employee and contract
            // calls for an empresa it has not registered.
            _fixture.Get<ISenderAppService>().Execute(CancellationToken.None).Wait();

            _fixture.Get<IIntegracaoFuncionariosAppService>().Execute(CancellationToken.None).Wait();
            _fixture.Get<IIntegracaoContratosAppService>().Execute(CancellationToken.None).Wait();

            var funcionario = EContadorFixture.Received("funcionarios/cadastrar").Single();
            Assert.Equal("João da Silva", (string) funcionario["Nome"]);
            // divisaorh '001002003' is expected back split into groups of three: 001.002.003.
            Assert.Equal("001.002.003", (string) funcionario["DepartamentoExternoId"]);
            // The admission date '20200302' is expected as 03:00 UTC, which holds when it is read
            // as local midnight on a machine three hours behind UTC.
            Assert.Equal(new DateTime(2020, 3, 2, 3, 0, 0), ((DateTime) funcionario["Admissao"]).ToUniversalTime());
            Assert.Equal("08:00", (string) funcionario["Horarios"]["Entrada"]);
            Assert.Equal("17:00", (string) funcionario["Horarios"]["Saida"]);
            // TipoDomingo "1" on the jornada is expected to come out as Sunday being a weekly rest
            // day.
            Assert.True((bool) funcionario["Horarios"]["DescansoSemanal"]["Domingo"]);
            // After a successful send the row's situacaoid changes from 0 to 1; the contract row
            // below is checked the same way.
            Assert.Equal(1, (int) EContadorFixture.Rows("SELECT situacaoid FROM belvevikecont.funcionarios").Single()[0]);
            var contrato = EContadorFixture.Received("contratos").Single()["Contratos"].Single();
            Assert.Equal("000123", (string) contrato["FuncionarioExternoId"]);
            Assert.Equal(1, (int) EContadorFixture.Rows("SELECT situacaoid FROM belvevikecont.contratos").Single()[0]);
        }

        [Fact]
        public void AnExclusionTheApiRefusesKeepsTheLocalEmployee_AnAcceptedOneRemovesIt()
        {
            _fixture.Get<ISenderAppService>().Execute(CancellationToken.None).Wait();
            _fixture.Get<IIntegracaoFuncionariosAppService>().Execute(CancellationToken.None).Wait();
            // Switches the sent employee to integracaocomandoid 3 and adds a second one under
            // empresa 0002, whose command 0 means the server never registered it.
            EContadorFixture.Sql(
                "UPDATE belvevikecont.funcionarios SET integracaocomandoid = 3",
                "INSERT INTO belvevikecont.empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0002', 0, 0)",
                "INSERT INTO belvevikecont.funcionarios(empresacodigo, funcionariocodigo, integracaocomandoid, situacaoid) VALUES ('0002', '000456', 3, 0)");

            _fixture.Get<IIntegracaoFuncionariosAppService>().Execute(CancellationToken.None).Wait();

            // Both exclusions are posted. The server accepts 0001/000123 but answers 400 "Empresa
            // não encontrada" for 0002.
            Assert.Equal(2, EContadorFixture.Received("funcionarios/excluir").Count());
            var kept = EContadorFixture.Rows("SELECT empresacodigo, funcionariocodigo, integracaocomandoid FROM belvevikecont.funcionarios").Single();
            // Only the refused employee is left, still with command 3. String columns are trimmed
            // so any padding of the stored codes does not fail the comparison.
            Assert.Equal(new object[] { "0002", "000456", 3 }, kept.Select(v => v is string s ? s.Trim() : v));
        }

        public void Dispose() => _gps.Dispose();
    }
}
