/*
 * Works out where an acquisition period starts: from admission when no start is known, after an
 * earlier vacation period, or after a return from leave.
 */
using System;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.PeriodoAquisitivo
{
    public class PeriodoInicioAppServiceHandler : IPeriodoInicioAppServiceHandler
    {
        public DateTime RetornarPeriodoInicio(DateTime feriasPeriodoAquisitivoInicio, DateTime funcionarioAdmissao)
        {
            // Any date in year 1, such as default(DateTime), counts as no start, and admission is
            // used instead.
            if (feriasPeriodoAquisitivoInicio.Year == 1)
            {
                feriasPeriodoAquisitivoInicio = funcionarioAdmissao;
            }

            return feriasPeriodoAquisitivoInicio;
        }

        public DateTime RetornarPeriodoInicioAposFerias(FeriasPosicaoPeriodoViewModel periodoAquisitivo)
        {
            // DateTime.MinValue means no start was found, both for a null period and for one with
            // neither a lost period nor vacation.
            if (periodoAquisitivo == null)
                return DateTime.MinValue;

            if (periodoAquisitivo.PerdeuPeriodo)
            {
               return RetornarPeriodoInicioComAfastamento(periodoAquisitivo.DataRetornoAfastamento, periodoAquisitivo.PeriodoAquisitivoInicio);
            }

            if (periodoAquisitivo.PossuiFerias)
            {
                return periodoAquisitivo.PeriodoAquisitivoFim.AddDays(1);
            }

            return DateTime.MinValue;
        }

        public DateTime RetornarPeriodoInicioComAfastamento(DateTime? dataRetorno, DateTime periodoInicio)
        {
            // Without a return date, the start moves one year. With one, the start is the next
            // day: return 2022-03-10 gives 2022-03-11.
            if (!dataRetorno.HasValue)
            {
                return periodoInicio.AddYears(1);
            }

            return dataRetorno.Value.AddDays(1);
        }
    }
}
