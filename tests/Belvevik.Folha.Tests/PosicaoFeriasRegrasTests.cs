/*
 * Unit tests of the vacation rule handlers, with no files involved. They check the days lost to
 * absences and to long leave, given 12 avos and 30 days of entitlement, and the situation chosen
 * for a period from its dates and two day counts.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias;
using System;
using Xunit;

namespace Belvevik.Folha.Tests
{
    public class PosicaoFeriasRegrasTests
    {
        /// <summary>
        /// Each case passes the absences as the third argument; 5 absences fall below the first
        /// band and lose nothing.
        /// </summary>
        [Theory]
        [InlineData(5, 0)]
        [InlineData(14, 6)]      // 6 a 14 faltas: meio dia por avo
        [InlineData(20, 12)]     // 15 a 23: um dia por avo
        [InlineData(30, 18)]     // 24 a 32: um dia e meio por avo
        [InlineData(40, 30)]     // 33 ou mais: perde tudo
        public void Faltas_tiram_dias_de_ferias_pela_tabela_da_clt(double faltas, double perdido)
        {
            Assert.Equal(perdido, new DiasPerdidosAppServiceHandler().RetornarDiasPerdidos(12, 0, faltas, 30));
        }

        [Fact]
        public void Afastamento_de_mais_de_180_dias_perde_todo_o_direito()
        {
            // A value of 181 in the second argument, past the 180-day limit the test name states,
            // loses the full 30 days.
            Assert.Equal(30, new DiasPerdidosAppServiceHandler().RetornarDiasPerdidos(12, 181, 0, 30));
        }

        [Fact]
        public void Periodo_com_ferias_perdido_por_faltas_fica_perdido_por_faltas()
        {
            var situacao = new SituacaoAppServiceHandler().RetornarSituacao(new DateTime(2022, 3, 10), new DateTime(2023, 3, 9), 0, 30, false);

            Assert.Equal(SituacaoFerias.PerdidoFaltas, situacao);
        }

        [Fact]
        public void Periodo_com_ferias_ainda_incompleto_fica_a_vencer()
        {
            // A period ending 2022-12-31 is short of a full year, so it is still due to mature.
            var situacao = new SituacaoAppServiceHandler().RetornarSituacao(new DateTime(2022, 3, 10), new DateTime(2022, 12, 31), 15, 0, false);

            Assert.Equal(SituacaoFerias.AVencer, situacao);
        }
    }
}
