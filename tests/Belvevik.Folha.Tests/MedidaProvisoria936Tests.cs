/*
 * Checks the suspension handling on top of the base company from PosicaoFeriasTests. Suspensao
 * adds an occurrence-table row for code 36 with a chosen flag, plus a 60-day occurrence of that
 * code for the employee. The tests then query the app service for the acquisition period
 * 2020-03-10 to 2021-03-09.
 */
using Belvevik.Folha.MedidasProvisorias.Application.Interfaces;
using System;
using Xunit;
using static Belvevik.Folha.Tests.PosicaoFeriasTests;

namespace Belvevik.Folha.Tests
{
    public class MedidaProvisoria936Tests
    {
        /// <summary>
        /// Code 36 matches OcorrenciaCodigo13 in ProOcorrencias. The occurrence from 2020-05-01 to
        /// 2020-06-29 lies inside the tested period, and desconsidera goes into the table's flag
        /// field.
        /// </summary>
        private static Gps Suspensao(string desconsidera) => Empresa()
            .Gravar("GPSTABOCO.BTR", "GPSTABOCO.DIR", new TabOco { OcorrenciaCodigo = "36", GfipCodigoOficial = "", DesconsidarPeriodoSuspensoContrato = desconsidera })
            .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR", new Func04 { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func,
                OcorrenciaCodigo = "36", OcorrenciaInicio = "20200501", OcorrenciaFim = "20200629", TotalDias = "60" });

        [Fact]
        public void Suspensao_no_periodo_tira_avos_e_adia_o_fim_do_periodo_aquisitivo()
        {
            // With the flag at 1 the suspension counts: the period keeps 10 avos, and its end
            // moves from 2021-03-09 to 2021-04-29.
            using (var gps = Suspensao("1"))
            {
                var r = Gps.Servico<IInformacaoMedidaProvisoria936AppService>().RetornarFuncionarioSuspenso(gps.Proemp, gps.BelvevikWin, Emp, Func, "20200310", "20210309");

                Assert.True(r.PossuiSuspensaoNoPeriodoAquisitivo);
                Assert.Equal(10, r.TotalAvosFerias);
                Assert.Equal(new DateTime(2021, 4, 29), r.NovoFimPeriodoAquisitivo);
            }
        }

        [Fact]
        public void Sem_o_parametro_de_desconsiderar_a_suspensao_o_periodo_fica_como_esta()
        {
            // Same data with the flag at 0: both queries report no suspension.
            using (var gps = Suspensao("0"))
            {
                var app = Gps.Servico<IInformacaoMedidaProvisoria936AppService>();

                Assert.False(app.PossuiSuspensao(gps.Proemp, gps.BelvevikWin, Emp, Func, "20200310", "20210309"));
                Assert.False(app.RetornarFuncionarioSuspenso(gps.Proemp, gps.BelvevikWin, Emp, Func, "20200310", "20210309").PossuiSuspensaoNoPeriodoAquisitivo);
            }
        }
    }
}
