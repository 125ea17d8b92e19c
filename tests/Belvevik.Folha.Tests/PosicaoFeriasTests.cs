/*
 * Integration tests of the vacation position. Empresa writes the base files every scenario needs:
 * user parameters, occurrence codes, one employee admitted 2019-03-10, the company, day settings
 * and empty 2023 calendars. ComFeriasFaltasEAfastamento adds vacation taken, absences and a long
 * leave. Posicao asks the resolved IPosicaoFerias service for the position at 2023-06-30, while
 * other tests call the repositories directly over the same files. The Emp and Func constants and
 * Empresa are also used by MedidaProvisoria936Tests through a static import.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Implementations.Interfaces;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.ConcreteBuilder;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Repository;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Telvorix.Core.Data.BtrieveClient;
using Xunit;

namespace Belvevik.Folha.Tests
{
    public class PosicaoFeriasTests
    {
        /// <summary>
        /// Every written row and every query uses these codes, so the queries find the rows.
        /// </summary>
        internal const string Emp = "0001", Func = "000001";

        internal static Gps Empresa() => new Gps()
            .Gravar("GPSPARAM.BTR", "GPSPARAM.DIR", new Parametro { UsuarioCodigo = "OPER", ProgramasParametros = "00000001" })
            .Gravar("GPSPROCORRENCIAS.BTR", "GPSPROCORRENCIAS.DIR", new ProOcorrencias())
            .Gravar("GPSTABOCO.BTR", "GPSTABOCO.DIR", new TabOco { OcorrenciaCodigo = "15", GfipCodigoOficial = "P1", DesconsidarPeriodoSuspensoContrato = "" })
            .Gravar("GPSFUNCIONARIO.BTR", "GPSFUNCIONARIO.DIR", new Funcionario { EmpresaCodigo = Emp, FuncionarioCodigo = Func, AdmissaoData = "20190310" })
            .Gravar("PRGEMPRESA.BTR", "PRGEMPRESA.DIR", new Empresa { CodigoEmpresa = Emp })
            .Gravar("GPSDIAS.BTR", "GPSDIAS.DIR", new Dias())
            .Gravar("TRI", "CALE2023.BTR", "CALEAAAA.DIR", new Calendario[0])
            .Gravar("TRI", "CALEND2023.BTR", "CALENDAAAA.DIR", new Calendario[0]);

        /// <summary>
        /// Adds vacation taken for 2020-03-10..2021-03-09 with 20 days and 10 left, and absence
        /// rows in the 2021 and 2022 monthly files keyed by company, employee and item. It also
        /// adds occurrence 15 from 2022-04-01 to 2022-10-31, together with its complement row.
        /// </summary>
        private static Gps ComFeriasFaltasEAfastamento() => Empresa()
            .Gravar("GPSFUNC05.BTR", "GPSFUNC05.DIR", new Func05 { EmpresaCodigo = Emp, FuncionarioCodigo = Func, Competencia = "202104",
                PeriodoAquisitivoInicio = "20200310", PeriodoAquisitivoFim = "20210309", FeriasDiasDescontadasFaltas = "20", SaldoDias = "10" })
            .Gravar("GPS", "GPSVM2021.BTR", "GPSVMAAAA.DIR", "EmpresaCodigo+FuncionarioCodigo+Item",
                new ValorMensal { EmpresaCodigo = Emp, FuncionarioCodigo = Func, Item = "014", ItemValores05 = "7" })
            .Gravar("GPS", "GPSVM2022.BTR", "GPSVMAAAA.DIR", "EmpresaCodigo+FuncionarioCodigo+Item",
                new ValorMensal { EmpresaCodigo = Emp, FuncionarioCodigo = Func, Item = "015", ItemValores01 = "44" })
            .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR", new Func04 { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func,
                OcorrenciaCodigo = "15", OcorrenciaInicio = "20220401", OcorrenciaFim = "20221031", TotalDias = "214" })
            .Gravar("GPSFUNC04COMPL.BTR", "GPSFUNC04COMPL.DIR", new Func04Compl { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func });

        /// <summary>
        /// Uses user OPER, which matches the GPSPARAM row Empresa writes, and the reference date
        /// 2023-06-30; only the concession limit and the position type vary between tests.
        /// </summary>
        private static FeriasPosicaoViewModel[] Posicao(Gps gps, ConcessaoLimite concessao, FeriasPosicaoTipo tipo) =>
            Gps.Servico<IPosicaoFerias>().GetFeriasPosicao(gps.Proemp, gps.BelvevikWin, "OPER",
                new EmpresaViewModel { CodigoEmpresa = Emp, RazaoSocial = "EMPRESA" },
                new FeriasPosicaoFuncionarioViewModel { EmpresaCodigo = Emp, FuncionarioCodigo = Func, AdmissaoData = new DateTime(2019, 3, 10) },
                new FeriasPosicaoParameter { DataReferencia = new DateTime(2023, 6, 30), ConcessaoLimite = concessao, FeriasTipo = tipo }).ToArray();

        /// <summary>
        /// Flattens a row into one string so a whole position can be compared in a single
        /// assertion; the numbers follow the current culture.
        /// </summary>
        private static string Linha(FeriasPosicaoViewModel p) =>
            $"{p.PeriodoAquisitivoInicio:yyyy-MM-dd}..{p.PeriodoAquisitivoFim:yyyy-MM-dd} avos {p.Avos} faltas {p.Faltas} perdido {p.DiasPerdido} " +
            $"descanso {p.DiasDescanso} saldo {p.Saldo} {p.Situacao} concessao {p.DataConcessao:yyyy-MM-dd}";

        [Fact]
        public void Posicao_com_ferias_gozadas_faltas_e_afastamento()
        {
            // The culture is fixed so the formatting in Linha doesn't depend on the machine
            // running the test.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");

            using (var gps = ComFeriasFaltasEAfastamento())
            {
                // Second period: the two monthly rows give 13 absences, which lose 6 days and
                // leave 24 of 30. Third period: the 214-day leave with code 15 ends it at
                // 2022-10-31 with all 30 days lost. The next period then starts 2022-11-01 and has
                // 8 avos by the reference date, covering November 2022 to June 2023.
                Assert.Equal(new[]
                {
                    "2020-03-10..2021-03-09 avos 12 faltas 0 perdido 0 descanso 20 saldo 10 Vencido concessao 2022-02-27",
                    "2021-03-10..2022-03-09 avos 12 faltas 13 perdido 6 descanso 0 saldo 24 Vencido concessao 2023-02-13",
                    "2022-03-10..2022-10-31 avos 12 faltas 0 perdido 30 descanso 0 saldo 0 PerdidoAfastamento concessao 2023-10-31",
                    "2022-11-01..2023-10-31 avos 8 faltas 0 perdido 0 descanso 0 saldo 20 AVencer concessao 2024-10-11",
                }, Posicao(gps, ConcessaoLimite.Saldo, FeriasPosicaoTipo.Todos).Select(Linha));
            }
        }

        [Fact]
        public void Ferias_do_periodo_que_termina_depois_da_referencia_sao_achadas_em_qualquer_cultura()
        {
            // Invariant culture here shows the lookup doesn't depend on pt-BR date handling.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // The only vacation row has a period ending 2023-10-31, which is after the reference
            // date 2023-06-30.
            using (var gps = Empresa().Gravar("GPSFUNC05.BTR", "GPSFUNC05.DIR", new Func05 { EmpresaCodigo = Emp, FuncionarioCodigo = Func,
                Competencia = "202301", PeriodoAquisitivoInicio = "20221101", PeriodoAquisitivoFim = "20231031", FeriasDiasDescontadasFaltas = "10", SaldoDias = "20" }))
            {
                var ferias = new FeriasRepository(new ContextManager(), new OptionsConcreteBuilder())
                    .GetUltimoPeriodoFim(gps.Proemp, gps.BelvevikWin, Emp, Func, new DateTime(2023, 6, 30));

                // The null-conditional makes a missing row fail as an inequality rather than as a
                // NullReferenceException.
                Assert.Equal(new DateTime(2022, 11, 1), ferias?.PeriodoAquisitivoInicio);
            }
        }

        [Fact]
        public void Parametro_curto_do_usuario_nao_deduz_faltas_em_horas()
        {
            // A second GPSPARAM write stores user CURTO with a four-character parameter string,
            // shorter than the one written for OPER.
            using (var gps = Empresa().Gravar("GPSPARAM.BTR", "GPSPARAM.DIR", new Parametro { UsuarioCodigo = "CURTO", ProgramasParametros = "0000" }))
            {
                Assert.False(new FeriasTabelaParametrosRepository(new ContextManager(), new OptionsConcreteBuilder())
                    .GetIndicadorDeduzFaltasHoras(gps.Proemp, gps.BelvevikWin, "CURTO"));
            }
        }

        [Fact]
        public void Posicao_pela_origem_deixa_pendente_o_periodo_mais_antigo_com_saldo()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");

            using (var gps = ComFeriasFaltasEAfastamento())
            {
                // como o EContador (042 PosicaoFeriasService) filtra e escolhe
                var posicao = Posicao(gps, ConcessaoLimite.Origem, FeriasPosicaoTipo.Origem).Where(w => w.Situacao < SituacaoFerias.EmGozo).ToList();

                // Of the four periods, three remain. Exactly one of them is pending: the oldest,
                // which still has 10 days left, with concession date 2022-02-27.
                Assert.Equal(3, posicao.Count);
                var pendente = Assert.Single(posicao, f => f.Situacao == SituacaoFerias.Pendente);
                Assert.Equal(new DateTime(2020, 3, 10), pendente.PeriodoAquisitivoInicio);
                Assert.Equal(new DateTime(2022, 2, 27), pendente.DataConcessao);
            }
        }
    }
}
