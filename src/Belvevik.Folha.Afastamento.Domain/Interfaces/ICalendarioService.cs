/*
 * Counts holidays and splits a date range into working and non-working days. The two counts
 * returned by RetornarQtdFeriados have the same names as the last two parameters of
 * RetornarDiasUteisNaoUteis, so the first call's output can feed the second.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Domain.Interfaces
{
    public interface ICalendarioService
    {
        (int diasUteis, int diasNaoUteis) RetornarDiasUteisNaoUteis(DateTime dataInicio, DateTime dataFim, int feriados, int feriadosDomingo);

        (int feriados, int feriadosDomingo) RetornarQtdFeriados(string uf, string codigoIbge, string sindicato, IEnumerable<CalendaaaaViewModel> feriados);
    }
}
