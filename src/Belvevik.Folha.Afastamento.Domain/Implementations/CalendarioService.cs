/*
 * Counts the holidays that apply to a given state, city code and union, then splits a date range
 * into working and non-working days. Sundays count as non-working, and so do holidays that are not
 * flagged as Sunday holidays. The pair returned by RetornarQtdFeriados matches the feriados and
 * feriadosDomingo parameters of RetornarDiasUteisNaoUteis.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Domain.Implementations
{
    public class CalendarioService : ICalendarioService
    {
        #region Métodos Públicos
        /// <summary>
        /// Returns the total number of applicable holidays and how many of them are Sunday
        /// holidays. An entry applies when its TipoCalendario is blank, or is "0" with a trimmed
        /// CodigoAcesso equal to uf, "1" equal to uf followed by codigoIbge, or "2" equal to
        /// sindicato. A null list yields (0, 0).
        /// </summary>
        public (int, int) RetornarQtdFeriados(string uf, string codigoIbge, string sindicato, IEnumerable<CalendaaaaViewModel> feriados)
        {
            if (feriados is null)
                return (0, 0);

            int qtdFeriados = feriados.Count(c => string.IsNullOrWhiteSpace(c.TipoCalendario))
                + feriados.Count(c => c.TipoCalendario == "0" && c.CodigoAcesso.Trim() == uf)
                + feriados.Count(c => c.TipoCalendario == "1" && c.CodigoAcesso.Trim() == uf + codigoIbge)
                + feriados.Count(c => c.TipoCalendario == "2" && c.CodigoAcesso.Trim() == sindicato);

            // The same four filters run again on the FeriadoDomingo entries only, so the second
            // count never exceeds the first.
            feriados = feriados.Where(w => w.FeriadoDomingo);

            int qtdFeriadoDomingo = feriados.Count(c => string.IsNullOrWhiteSpace(c.TipoCalendario))
                + feriados.Count(c => c.TipoCalendario == "0" && c.CodigoAcesso.Trim() == uf)
                + feriados.Count(c => c.TipoCalendario == "1" && c.CodigoAcesso.Trim() == uf + codigoIbge)
                + feriados.Count(c => c.TipoCalendario == "2" && c.CodigoAcesso.Trim() == sindicato);

            return (qtdFeriados, qtdFeriadoDomingo);
        }

        public (int diasUteis, int diasNaoUteis) RetornarDiasUteisNaoUteis(DateTime dataInicio, DateTime dataFim, int feriados, int feriadosDomingo)
        {
            var diasNaoUteisDominigo = 0;
            // The count includes both ends: a range from the 1st to the 7th of a month gives 7
            // days.
            var qntDias = (int)dataFim.Subtract(dataInicio).TotalDays + 1;
            for (; dataInicio.Date <= dataFim.Date; dataInicio = dataInicio.AddDays(1))
            {
                diasNaoUteisDominigo += dataInicio.DayOfWeek == DayOfWeek.Sunday ? 1 : 0;
            }

            // Worked example: 7 days with one Sunday and 2 holidays, one of them a Sunday holiday,
            // give 7 - 1 - (2 - 1) = 5 working days and 1 + 2 - 1 = 2 non-working days. The two
            // results always add up to qntDias.
            var diasUteis = qntDias - diasNaoUteisDominigo - (feriados - feriadosDomingo);

            var diasNaoUteis = diasNaoUteisDominigo + feriados - feriadosDomingo;
            return (diasUteis, diasNaoUteis);
        }
        #endregion Métodos Públicos
    }
}
