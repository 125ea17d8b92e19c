using Belvevik.Folha.Afastamento.Application.Implementations;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using System;
using System.Linq;
using Xunit;
using static Belvevik.Folha.Tests.PosicaoFeriasTests;

namespace Belvevik.Folha.Tests
{
    public class AfastamentoTests
    {
        // auxílio-doença (código 15) de 01/04 a 30/06/2021 prorrogado (ocorrência vinculada) até 17/10/2021: 200 dias
        private static Gps AfastamentoProrrogado() => Empresa()
            .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR",
                new Func04 { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20210401", OcorrenciaFim = "20210630" },
                new Func04 { NumeroIdentificacao = "2", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20210701", OcorrenciaFim = "20211017" })
            .Gravar("GPSFUNC04COMPL.BTR", "GPSFUNC04COMPL.DIR",
                new Func04Compl { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func },
                new Func04Compl { NumeroIdentificacao = "2", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaAnterior = "1" });

        [Fact]
        public void Afastamento_prorrogado_pago_pelo_inss_por_mais_de_180_dias_perde_o_periodo_aquisitivo()
        {
            using (var gps = AfastamentoProrrogado())
            {
                var (erros, informacao) = new AfastamentoAppService().PerdaFerias(new PerdaFeriasParam { Proemp = gps.Proemp, BelvevikWin = gps.BelvevikWin,
                    EmpresaCodigo = Emp, FuncionarioCodigo = Func, PeriodoInicial = new DateTime(2021, 3, 10), PeriodoFinal = new DateTime(2022, 3, 9) });

                Assert.Empty(erros);
                Assert.Equal(185, informacao.TotalDiasAfastamendoPeriodo);
                Assert.True(informacao.PerdeuPeriodoFerias);
            }
        }

        [Fact]
        public void Historico_do_prontuario_traz_a_ocorrencia_e_a_prorrogacao()
        {
            using (var gps = AfastamentoProrrogado())
            {
                var (_, prontuario) = new AfastamentoAppService().Historico(gps.Proemp, gps.BelvevikWin, "1");

                Assert.Equal(new[] { "1", "2" }, prontuario.Select(s => s.OcorrenciaId));
                Assert.Equal(new DateTime(2021, 10, 17), prontuario.Last().Datafim);
            }
        }

        [Fact]
        public void Dias_do_atestado_no_mes_para_a_patronal()
        {
            // 01..05/06/2023 (quinta a segunda, um domingo); feriado nacional em 08/06, fora do afastamento.
            // Auxílio-doença de 01/02 a 31/03/2023 em três ocorrências vinculadas (a segunda, de 21/02 a 10/03, cruza o mês): um só afastamento, fora de junho.
            using (var gps = Empresa()
                .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR", new Func04 { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func,
                    OcorrenciaCodigo = "15", OcorrenciaInicio = "20230601", OcorrenciaFim = "20230605" },
                    new Func04 { NumeroIdentificacao = "101", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20230201", OcorrenciaFim = "20230220" },
                    new Func04 { NumeroIdentificacao = "102", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20230221", OcorrenciaFim = "20230310" },
                    new Func04 { NumeroIdentificacao = "103", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20230311", OcorrenciaFim = "20230331" })
                .Gravar("GPSFUNC04COMPL.BTR", "GPSFUNC04COMPL.DIR", new Func04Compl { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func, InssBeneficioConcedido = "0" },
                    new Func04Compl { NumeroIdentificacao = "101", EmpresaCodigo = Emp, FuncionarioCodigo = Func },
                    new Func04Compl { NumeroIdentificacao = "102", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaAnterior = "101" },
                    new Func04Compl { NumeroIdentificacao = "103", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaAnterior = "102" })
                .Gravar("TRI", "CALE2023.BTR", "CALEAAAA.DIR", new Calendario { Mes = "6", DiaMes = "8" }))
            {
                PatronalInformacaoViewModel Mes(string competencia) => new AfastamentoAppService().RetornarQtdDiasMes(new PatronalParam { Proemp = gps.Proemp,
                    BelvevikWin = gps.BelvevikWin, EmpresaCodigo = Emp, FuncionarioCodigo = Func, CompetenciaInicial = competencia, CompetenciaFinal = competencia }).PatronalInformacao;

                var patronal = Mes("202306");
                Assert.Equal(5, patronal.TotalDiasAfastamentoMes);
                Assert.Equal(5, patronal.TotalDiasPagarAtest);
                Assert.Equal(4, patronal.DiasUteisAfastado);
                Assert.Equal(1, patronal.DiasNaoUteisAfastado);

                // fevereiro: 28 dias, dos quais a empresa paga 15 uma só vez; março: a prorrogação, 31 dias (27 úteis), nada a pagar
                var fevereiro = Mes("202302");
                Assert.Equal(28, fevereiro.TotalDiasAfastamentoMes);
                Assert.Equal(15, fevereiro.TotalDiasPagarPrev);
                var marco = Mes("202303");
                Assert.Equal(31, marco.TotalDiasAfastamentoMes);
                Assert.Equal(27, marco.DiasUteisAfastado);
                Assert.Equal(0, marco.TotalDiasPagarPrev);
            }
        }

        [Fact]
        public void Dias_uteis_de_dois_atestados_no_mes_se_somam()
        {
            // 01..05/06/2023 (quinta a segunda, um domingo) e 19..20/06/2023 (segunda e terça)
            using (var gps = Empresa()
                .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR",
                    new Func04 { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20230601", OcorrenciaFim = "20230605" },
                    new Func04 { NumeroIdentificacao = "2", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20230619", OcorrenciaFim = "20230620" })
                .Gravar("GPSFUNC04COMPL.BTR", "GPSFUNC04COMPL.DIR",
                    new Func04Compl { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func, InssBeneficioConcedido = "0" },
                    new Func04Compl { NumeroIdentificacao = "2", EmpresaCodigo = Emp, FuncionarioCodigo = Func, InssBeneficioConcedido = "0" }))
            {
                var patronal = new AfastamentoAppService().RetornarQtdDiasMes(new PatronalParam { Proemp = gps.Proemp, BelvevikWin = gps.BelvevikWin,
                    EmpresaCodigo = Emp, FuncionarioCodigo = Func, CompetenciaInicial = "202306", CompetenciaFinal = "202306" }).PatronalInformacao;

                Assert.Equal(7, patronal.TotalDiasAfastamentoMes);
                Assert.Equal(6, patronal.DiasUteisAfastado);
                Assert.Equal(1, patronal.DiasNaoUteisAfastado);
            }
        }

        [Fact]
        public void Avos_de_decimo_perdidos_nos_meses_pagos_pelo_inss()
        {
            // 01/04 a 30/09/2021 em três ocorrências vinculadas (prorrogadas em 01/07 e 01/09), um só afastamento:
            // abril tem 15 dias pagos pela empresa; maio a setembro, pelo INSS
            using (var gps = Empresa()
                .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR", new Func04 { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func,
                    OcorrenciaCodigo = "15", OcorrenciaInicio = "20210401", OcorrenciaFim = "20210630" },
                    new Func04 { NumeroIdentificacao = "2", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20210701", OcorrenciaFim = "20210831" },
                    new Func04 { NumeroIdentificacao = "3", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaCodigo = "15", OcorrenciaInicio = "20210901", OcorrenciaFim = "20210930" })
                .Gravar("GPSFUNC04COMPL.BTR", "GPSFUNC04COMPL.DIR", new Func04Compl { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func },
                    new Func04Compl { NumeroIdentificacao = "2", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaAnterior = "1" },
                    new Func04Compl { NumeroIdentificacao = "3", EmpresaCodigo = Emp, FuncionarioCodigo = Func, OcorrenciaAnterior = "2" }))
            {
                var (_, informacao) = new AfastamentoAppService().AvosDecimoPerdido(new PatronalParam { Proemp = gps.Proemp, BelvevikWin = gps.BelvevikWin,
                    EmpresaCodigo = Emp, FuncionarioCodigo = Func, CompetenciaInicial = "202101", CompetenciaFinal = "202112" });

                Assert.Equal(5, informacao.AvosDoenca);
                Assert.Equal(0, informacao.AvosAcidenteTrabalho);
            }
        }

        [Fact]
        public void Avos_de_decimo_perdidos_no_afastamento_sem_prorrogacao()
        {
            // auxílio-doença de 10/04 a 30/06/2021 numa só ocorrência: a empresa paga 15 dias a partir de 10/04; maio e junho, o INSS
            using (var gps = Empresa()
                .Gravar("GPSFUNC04.BTR", "GPSFUNC04.DIR", new Func04 { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func,
                    OcorrenciaCodigo = "15", OcorrenciaInicio = "20210410", OcorrenciaFim = "20210630" })
                .Gravar("GPSFUNC04COMPL.BTR", "GPSFUNC04COMPL.DIR", new Func04Compl { NumeroIdentificacao = "1", EmpresaCodigo = Emp, FuncionarioCodigo = Func }))
            {
                var (_, informacao) = new AfastamentoAppService().AvosDecimoPerdido(new PatronalParam { Proemp = gps.Proemp, BelvevikWin = gps.BelvevikWin,
                    EmpresaCodigo = Emp, FuncionarioCodigo = Func, CompetenciaInicial = "202101", CompetenciaFinal = "202112" });

                Assert.Equal(2, informacao.AvosDoenca);
            }
        }
    }
}
