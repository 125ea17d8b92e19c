/*
 * Checks the program startup builder. RunInTest splits a comma-separated argument and the
 * executable path into a GapSetting, then runs the registration callbacks in order. Start refuses
 * the run, before the form callback, when the expected argument is missing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace Telvorix.Core.Gap.Initiate.Tests
{
    public class GapInitiateTests
    {
        [Fact]
        public void GapArgument_IsMappedToTheSetting_BeforeTheProgramsRegistrations()
        {
            GapSetting setting = null;
            var passos = new List<string>();

            // The argument has seven fields. The fifth, "ignorado", maps to none of the asserted
            // settings, and the setting callback must run before register and locator.
            using (var gap = GapInitiate.Create())
                gap.AddGapSetting(s => { setting = s; passos.Add("setting"); })
                   .AddRegister(() => passos.Add("register"))
                   .AddLoadLocator(() => passos.Add("locator"))
                   .RunInTest("1,ADMIN,42,EMP01,ignorado,PLE400,SRV01", "/opt/gap/Recebimento.exe");

            Assert.Equal(new[] { "setting", "register", "locator" }, passos);
            Assert.Equal(new[] { "1", "ADMIN", "42", "EMP01", "PLE400", "SRV01" },
                new[] { setting.PosicaoSistema, setting.UsuarioGap, setting.ProgramNumber, setting.ProEmp, setting.ProgramaCodigo, setting.Servidor });
            Assert.Equal("Recebimento.exe", setting.ProgramName);
            Assert.Equal("/opt/gap/Recebimento.exe", setting.Executavel);
            // Built from Servidor and ProEmp, with "BNL" appended to the database name.
            Assert.Equal("Driver={Pervasive ODBC Client Interface};ServerName=SRV01;dbq=EMP01BNL;", setting.ConnectionString);
            Assert.Contains("dbq=EMP01;", setting.ProEmpConnectionString);
            Assert.Contains("dbq=EMP01FOLHA;", setting.ProEmpFolhaConnectionString);
        }

        [Fact]
        public void Start_WithoutTheGapArgument_IsRefusedBeforeTheForm()
        {
            Exception erro = null;
            var formCriado = false;

            // The refusal reaches AddLogError instead of propagating, and the form factory is
            // never called.
            using (var gap = GapInitiate.Create())
                gap.AddArgs()
                   .AddLogError(ex => erro = ex)
                   .AddFormInit(() => { formCriado = true; return new Form(); })
                   .Start();

            Assert.IsType<ArgumentException>(erro);
            Assert.Equal("Este programa somente poderá ser carregado pelo Gerenciador de Aplicativos Lumensys.", erro.Message);
            Assert.False(formCriado);
        }
    }
}
