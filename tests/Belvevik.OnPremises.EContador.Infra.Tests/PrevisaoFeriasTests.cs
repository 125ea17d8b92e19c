/*
 * Runs the vacation-position automation and then sends its result, over .BTR files written by the
 * Gps helper and rows seeded in the database. The constructor writes parameter, occurrence,
 * employee, company, value and calendar files, several of them empty. It then points proempconfig
 * at the helper's locations and seeds the user, permission, company and employee rows. The test
 * runs ISenderAppService, ExecuteAutomacao and Execute in that order, then checks the single
 * request sent and the previsaoferias row.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Belvevik.Folha.Tests;
using Belvevik.OnPremises.EContador.Application.Contracts.AppServices;
using Xunit;

namespace Belvevik.OnPremises.EContador.Infra.Tests
{
    [Collection("EContador")]
    public class PrevisaoFeriasTests : IDisposable
    {
        private const string Emp = "0001", Func = "00123";
        private readonly EContadorFixture _fixture;
        /// <summary>
        /// The current year names the year-numbered value and calendar files, so they follow the
        /// clock of the test run.
        /// </summary>
        private readonly int _ano = DateTime.Now.Year;
        private readonly Gps _gps;

        public PrevisaoFeriasTests(EContadorFixture fixture)
        {
            _fixture = fixture;
            EContadorFixture.Reset();
            // Removes any file of this name left in the base directory. The name carries the
            // current hour, so only a file from the same hour is affected.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{DateTime.Now.Hour}-AutomacaoPrevisaoDeFerias.cfg"));
            // UsuarioCodigo OPER matches the usuario row seeded below. Empty arrays give files
            // with no records. The longer overloads take an extra first name and, for the value
            // file, a key made of EmpresaCodigo+FuncionarioCodigo+Item.
            _gps = new Gps()
                .Gravar("GPSPARAM.BTR", "GPSPARAM.DIR", new Parametro { UsuarioCodigo = "OPER", ProgramasParametros = "00000001" })
                .Gravar("GPSPROCORRENCIAS.BTR", "GPSPROCORRENCIAS.DIR", new ProOcorrencias())
                .Gravar("GPSTABOCO.BTR", "GPSTABOCO.DIR", new TabOco[0])
                .Gravar("GPSFUNCIONARIO.BTR", "GPSFUNCIONARIO.DIR", new Funcionario { EmpresaCodigo = Emp, FuncionarioCodigo = Func, AdmissaoData = "20200302" })
                .Gravar("PRGEMPRESA.BTR", "PRGEMPRESA.DIR", new Empresa { CodigoEmpresa = Emp })
                .Gravar("GPSDIAS.BTR", "GPSDIAS.DIR", new Dias())
                .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR", new Func04[0])
                .Gravar("GPSFUNC04COMPL.BTR", "GPSFUNC04COMPL.DIR", new Func04Compl[0])
                .Gravar("GPSFUNC05.BTR", "GPSFUNC05.DIR", new Func05[0])
                .Gravar("GPS", $"GPSVM{_ano}.BTR", "GPSVMAAAA.DIR", "EmpresaCodigo+FuncionarioCodigo+Item", new ValorMensal[0])
                .Gravar("TRI", $"CALE{_ano}.BTR", "CALEAAAA.DIR", new Calendario[0])
                .Gravar("TRI", $"CALEND{_ano}.BTR", "CALENDAAAA.DIR", new Calendario[0]);
            // permissaoemp (1, '0001') refers to usuario id 1, which OPER gets because Reset
            // restarts identities. The folgpsfuncionario row leaves demissaodata empty.
            EContadorFixture.Sql(
                $"UPDATE belvevikecont.proempconfig SET enderecologicoproemp = '{_gps.Proemp}', enderecologicobelvevikwin = '{_gps.BelvevikWin}'",
                "INSERT INTO belvevikecont.empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0001', 1, 0)",
                "INSERT INTO belvevikecont.usuario(codigo, integracaocomandoid, situacaoid) VALUES ('OPER', 0, 1)",
                "INSERT INTO belvevikecont.permissaoemp VALUES (1, '0001')",
                "INSERT INTO belvevikecont.funcionarios(empresacodigo, funcionariocodigo, integracaocomandoid, situacaoid) VALUES ('0001', '00123', 0, 1)",
                @"INSERT INTO cproemp50folha.folgpsfuncionario(empresacodigo, funcionariocodigo, divisaorh, admissaodata, demissaodata, cpfnumero,
                  funcionarionome, condicao, horasbasemes) VALUES ('0001', '00123', '001002003', '20200302', '', '12345678909', 'João da Silva', '0', '220')");
        }

        [Fact]
        public void TheAutomationComputesThePositionWithTheFolhaRules_AndSendsIt()
        {
            _fixture.Get<ISenderAppService>().Execute(CancellationToken.None).Wait();
            var previsao = _fixture.Get<IIntegracaoPrevisaoFeriasAppService>();

            // Execute runs after the automation, and exactly one previsao-ferias call is expected
            // from the pair.
            previsao.ExecuteAutomacao(CancellationToken.None).Wait();
            previsao.Execute(CancellationToken.None).Wait();

            var enviada = EContadorFixture.Received("previsao-ferias").Single();
            Assert.Equal(Func, (string) enviada["FuncionarioExternoId"]);
            // no vacation taken since the admission: the oldest acquisition period is the one still pending
            Assert.Equal(new DateTime(2020, 3, 2), ((DateTime) enviada["Aquisitivo"]["De"]).Date);
            Assert.Equal(new object[] { 1 }, EContadorFixture.Rows("SELECT situacaoid FROM belvevikecont.previsaoferias").Single());
        }

        public void Dispose() => _gps.Dispose();
    }
}
