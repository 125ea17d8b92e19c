/*
 * Computes the total absences charged against a vacation period by adding day-based absences and
 * hour-based absences over a date range stretched to whole calendar months. The range is first
 * narrowed by the period-rules collaborator, using the admission date for the start and the period
 * start for the end, and an inverted range yields zero. When the original end date is the last day
 * of a month that differs from the stretched end month, the absences of that trailing month are
 * computed separately and added on top. Both absence handlers receive the same directories,
 * company and employee codes.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Faltas
{
    public class FaltasAppServiceHandler : IFaltasAppServiceHandler
    {
        public FaltasAppServiceHandler(IFaltasDiasAppServiceHandler faltasDias, IFaltasHorasAppServiceHandler faltasHoras, IFaltasPeriodoFerias faltasPeriodoFerias)
        {
            _faltasDiasAppServiceHandler = faltasDias;
            _faltasHorasAppServiceHandler = faltasHoras;
            _faltasPeriodoFerias = faltasPeriodoFerias;
        }

        /// <summary>
        /// Callers get a decimal sum of day absences and hour absences, where hours are converted
        /// using horasBaseMes by the hours handler.
        /// </summary>
        public decimal CalcularTotal(string diretorioGps,
                                     string diretorioTemplate,
                                     string usuarioGap,
                                     string empresa,
                                     string funcionario,
                                     DateTime periodoInicio,
                                     DateTime periodoFim,
                                     DateTime admissao,
                                     decimal horasBaseMes)
        {
            decimal totalDeFaltasDoUltimoMesDoPeriodoNaoCompleto = decimal.Zero;

            // The start depends on the admission date and the end on the period start, so these
            // two adjusted dates can differ from the raw arguments.
            var periodoInicioAux = _faltasPeriodoFerias.RetornarPeriodoInicio(periodoInicio, admissao);
            var periodoFimAux = _faltasPeriodoFerias.RetornarPeriodoFim(periodoInicio, periodoFim);

            // When the adjusted start falls after the adjusted end, there is no range to count,
            // and the absence handlers are never called.
            if (periodoInicioAux > periodoFimAux)
            {
                return decimal.Zero;
            }

            // Moves the start to day 1 of its month and keeps the time of day, marked as UTC; for
            // example 15/03/2018 10:00 becomes 01/03/2018 10:00.
            periodoInicioAux = new DateTime(periodoInicioAux.Year,
                              periodoInicioAux.Month,
                              1,
                              periodoInicioAux.Hour,
                              periodoInicioAux.Minute,
                              periodoInicioAux.Second,
                              DateTimeKind.Utc);

            // Moves the end to the last day of its month, using DaysInMonth so that leap years
            // work; for example 10/02/2020 becomes 29/02/2020.
            periodoFimAux = new DateTime(periodoFimAux.Year,
                                periodoFimAux.Month,
                                DateTime.DaysInMonth(periodoFimAux.Year, periodoFimAux.Month),
                                periodoFimAux.Hour,
                                periodoFimAux.Minute,
                                periodoFimAux.Second,
                                DateTimeKind.Utc);

            // Only the month numbers are compared, not the years, so an adjusted end in January
            // 2018 against a periodoFim of 31/01/2019 counts as the same month and adds nothing.
            if (periodoFim.Month - periodoFimAux.Month != 0 &&
               periodoFim.Day == DateTime.DaysInMonth(periodoFim.Year, periodoFim.Month))
            {
                /*
                 * Calcular o total de dias da diferença do último mês do período feriado caso o último mês não seja completo
                 * Exemplo:
                 * periodo 01/01/2018 - 31/01/2019
                 * periodo completo será de 01/01/2018 - 31/12/2018, mas os dias de faltas serão calculados até o final pois o 31 é final de mês
                 * Sendo assim esta lógica abaixo irá calcular o total do mês de janeiro ano do período, neste exemplo seria 01/01/2019 - 31/01/2019
                 */
                var novoPeriodoInicio =
                    new DateTime(
                        periodoFim.Year,
                        periodoFim.Month,
                        1,
                        periodoFim.Hour,
                        periodoFim.Minute,
                        periodoFim.Second,
                        DateTimeKind.Utc
                    );
                // Covers the first day of periodoFim's month up to periodoFim itself, for both day
                // absences and hour absences, and keeps the result apart from the main range.
                totalDeFaltasDoUltimoMesDoPeriodoNaoCompleto =
                    _faltasDiasAppServiceHandler.RetornarFaltasDias(diretorioGps, diretorioTemplate, empresa,
                                                                   funcionario, novoPeriodoInicio, periodoFim) +
                    _faltasHorasAppServiceHandler.RetornarHorasDias(diretorioGps, diretorioTemplate, usuarioGap,
                                                                     empresa, funcionario,
                                                                     novoPeriodoInicio, periodoFim, horasBaseMes);
            }

            // The main range and the trailing month are summed. If the trailing month fell inside
            // the stretched range, its absences would be counted twice, so the condition above
            // must stay in step with the end adjustment.
            return
                _faltasDiasAppServiceHandler.RetornarFaltasDias(diretorioGps,
                                                              diretorioTemplate,
                                                              empresa,
                                                              funcionario,
                                                              periodoInicioAux,
                                                              periodoFimAux)
                +
                _faltasHorasAppServiceHandler.RetornarHorasDias(diretorioGps,
                                                               diretorioTemplate,
                                                               usuarioGap,
                                                               empresa,
                                                               funcionario,
                                                               periodoInicioAux,
                                                               periodoFimAux,
                                                               horasBaseMes)
                +
                totalDeFaltasDoUltimoMesDoPeriodoNaoCompleto;
        }

        private readonly IFaltasDiasAppServiceHandler _faltasDiasAppServiceHandler;
        private readonly IFaltasHorasAppServiceHandler _faltasHorasAppServiceHandler;
        private readonly IFaltasPeriodoFerias _faltasPeriodoFerias;
    }
}
