/*
 * Classifies the vacation status of an acquisition period. One overload counts avos and the other
 * compares dates, and a third method replaces NaoExiste with a status based on the reference date.
 * In both classifiers, loss by leave is tested before loss by absences, so a period lost to leave
 * is never reported as lost to absences.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias
{
    public class SituacaoAppServiceHandler : ISituacaoAppServiceHandler
    {
        /// <summary>
        /// Checks in order: loss by leave, then a zero balance with lost days, then fewer than 12
        /// avos as AVencer. Anything else, including 12 or more avos, is Vencido.
        /// </summary>
        public SituacaoFerias RetornarSituacao(int avos, double saldo, double diasPerdido, bool perdeuPeriodo)
        {
            if (perdeuPeriodo)
            {
                return SituacaoFerias.PerdidoAfastamento;
            }

            if (saldo <= 0 && diasPerdido > 0)
            {
                return SituacaoFerias.PerdidoFaltas;
            }

            if (avos < 12)
            {
                return SituacaoFerias.AVencer;
            }

            return SituacaoFerias.Vencido;
        }

        public SituacaoFerias RetornarSituacao(DateTime inicio,
                                                       DateTime fim,
                                                       double saldo,
                                                       double diasPerdido,
                                                       bool perdeuPeriodo)
        {
            // A period complete to twelve months with a positive balance and no loss is Vencido
            // before any other test. Example: inicio 01/01/2019 sets the threshold at 31/12/2019,
            // and any fim on or after that date qualifies.
            if (saldo > 0 && !perdeuPeriodo && fim.CompareTo(inicio.AddMonths(12).AddDays(-1)) >= 0)
            {
                return SituacaoFerias.Vencido;
            }

            if (perdeuPeriodo)
            {
                return SituacaoFerias.PerdidoAfastamento;
            }

            if (saldo <= 0 && diasPerdido > 0)
            {
                return SituacaoFerias.PerdidoFaltas;
            }

            // Reached with a zero balance and no lost days, or with a positive balance on a
            // shorter period; the same twelve-month threshold then decides between AVencer and
            // Vencido.
            return fim.CompareTo(inicio.AddMonths(12).AddDays(-1)) < 0
                ? SituacaoFerias.AVencer
                : SituacaoFerias.Vencido;
        }

        public SituacaoFerias ValidarFeriasSituacao(SituacaoFerias situacao, DateTime dataRefencia,
                                                    DateTime periodoFim)
        {
            // Only NaoExiste is replaced, and every other status passes through unchanged.
            return situacao != SituacaoFerias.NaoExiste ? situacao : VerificarFeriasSituacaoProporcional(dataRefencia, periodoFim);
        }

        private SituacaoFerias VerificarFeriasSituacaoProporcional(DateTime dataReferencia, DateTime periodoFim)
        {
            // An end date on or before the reference date counts as Vencido; for example, an end
            // of 31/12/2019 against a reference of 31/12/2019 is Vencido.
            return periodoFim <= dataReferencia ? SituacaoFerias.Vencido : SituacaoFerias.AVencer;
        }
    }
}
