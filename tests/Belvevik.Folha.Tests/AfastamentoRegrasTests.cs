using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Domain.Implementations;
using Belvevik.Folha.Afastamento.Domain.Implementations.Strategies;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using Xunit;

namespace Belvevik.Folha.Tests
{
    public class AfastamentoRegrasTests
    {
        private class Feriados : ICalendaaaaRepository
        {
            public string DiretorioTri { get; set; }
            public string DiretorioTemplate { get; set; }
            public IEnumerable<CalendaaaaViewModel> RetornarFeriados(DateTime competencia) => new List<CalendaaaaViewModel>();
            public IEnumerable<CalendaaaaViewModel> RetornarFeriadosNacionais(DateTime competencia) => new List<CalendaaaaViewModel>();
        }

        private static CalculosOcorrencias Calculos(Feriados feriados) =>
            new CalculosOcorrencias(new IStrategyService[] { new AfastamentoCalculoIntegralService(), new AfastamentoCalculoInicioService(),
                new AfastamentoCalculoFimService(), new AfastamentoCalculoInicioEFimService(), new AfastamentoCalculoAnteriorService() },
                null, feriados, new CalendarioService(), new NotificacaoErrosService());

        private static GpsFunc04ViewModel Ocorrencia(string inicio, string fim) =>
            new GpsFunc04ViewModel { NumeroIdentificacao = "1", OcorrenciaCodigo = "15", OcorrenciaInicio = inicio, OcorrenciaFim = fim };

        [Fact]
        public void Desligamento_posterior_nao_estende_o_afastamento_ja_encerrado()
        {
            var r = Calculos(new Feriados()).RetonarInformacoesAfastamentosCompetencia("p\\GPS\\", "t\\TemplateBTR\\", new DateTime(2023, 3, 1),
                Ocorrencia("20230301", "20230310"), false, new GpsFuncionarioViewModel { DemissaoData = "20231220" }, 30, false);

            Assert.Equal(10, r.DiasAfastamento);
            Assert.Equal(10, r.TotalDiasAfastamento);
        }

        [Theory]
        [InlineData("20210401", "20211017", 185, true)]   // 200 dias, 15 pagos pela empresa
        [InlineData("20210401", "20211007", 175, false)]  // 190 dias
        public void Afastamento_pago_pelo_inss_de_180_dias_ou_mais_perde_o_periodo_aquisitivo(string inicio, string fim, int diasInss, bool perdeu)
        {
            var calculos = Calculos(new Feriados());
            var ocorrencia = Ocorrencia(inicio, fim);
            var periodoInicio = new DateTime(2021, 3, 10);
            var periodoFim = new DateTime(2022, 3, 9);

            var r = calculos.RetornarDadosAfastamento("0001", "000001", new[]
            {
                new Afastamento.Domain.Entities.PerdaFerias.OcorrenciasViewModel
                {
                    DiasAfastamentoAnteriorPeriodo = calculos.RetonarQntDiasAfastamentoAteInicioPeriodo(periodoInicio.AddDays(-1), ocorrencia),
                    DiasAfastamentoDentroPeriodo = calculos.RetonarQntDiasAfastamentoDentroPeriodo(periodoInicio, periodoFim, ocorrencia),
                    DataRetornoUltimoAfastamento = DateTime.ParseExact(fim, "yyyyMMdd", null)
                }
            });

            Assert.Equal((long)diasInss, r.TotalDiasAfastamendoPeriodo);
            Assert.Equal(perdeu, r.PerdeuPeriodoFerias);
        }
    }
}
