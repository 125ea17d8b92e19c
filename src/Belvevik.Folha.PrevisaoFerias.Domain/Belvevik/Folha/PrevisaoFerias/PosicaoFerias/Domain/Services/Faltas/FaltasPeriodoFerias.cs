/*
 * Adjusts acquisition period bounds. The start moves to the 1st when admission falls in the same
 * month. The end becomes the start shifted by one month fewer than the month span, unless the
 * period already runs from a 1st to a month end.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Faltas
{
    public class FaltasPeriodoFerias : IFaltasPeriodoFerias
    {
        public DateTime RetornarPeriodoInicio(DateTime periodoAquisitivoInicio, DateTime admissao)
        {
            // The rebuilt date is marked Utc whatever the input's kind, and it keeps the time of
            // day.
            if (admissao.Month == periodoAquisitivoInicio.Month && admissao.Year == periodoAquisitivoInicio.Year)
                periodoAquisitivoInicio = new DateTime(periodoAquisitivoInicio.Year, periodoAquisitivoInicio.Month, 1, periodoAquisitivoInicio.Hour, periodoAquisitivoInicio.Minute, periodoAquisitivoInicio.Second, DateTimeKind.Utc);

            return periodoAquisitivoInicio;
        }

        public DateTime RetornarPeriodoFim(DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFim)
        {
            if (periodoAquisitivoInicio.Day == 1 &&
                periodoAquisitivoFim.Day == DateTime.DaysInMonth(periodoAquisitivoFim.Year,
                                                                 periodoAquisitivoFim.Month))
                return periodoAquisitivoFim;

            var totalMeses = (periodoAquisitivoFim.Year - periodoAquisitivoInicio.Year) * 12 +
                             (periodoAquisitivoFim.Month - periodoAquisitivoInicio.Month);

            var result = periodoAquisitivoInicio;
            // Example: 2020-03-10 to 2021-03-09 spans 12 months, so 11 steps give 2021-02-10.
            for (var i = 1; i < totalMeses; i++)
                result = result.AddMonths(1);

            // Because the loop stops one month short, this matches only when start and end share a
            // month and the end is not that month's last day; for example, 2020-03-10 to
            // 2020-03-20 gives 2020-02-10.
            if (result.Year == periodoAquisitivoFim.Year && result.Month == periodoAquisitivoFim.Month
                && periodoAquisitivoFim.Day != DateTime.DaysInMonth(periodoAquisitivoFim.Year, periodoAquisitivoFim.Month))
                result = result.AddMonths(-1);

            return result;
        }
    }
}
