/*
 * Declares three ways to compute the DateTime start of an acquisition period. Each works from
 * different inputs.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo
{
    public interface IPeriodoInicioAppServiceHandler
    {
        DateTime RetornarPeriodoInicio(DateTime feriasPeriodoAquisitivoInicio, DateTime funcionarioAdmissao);

        /// <summary>
        /// dataRetorno is nullable while periodoInicio is not, so callers may pass no return date.
        /// </summary>
        DateTime RetornarPeriodoInicioComAfastamento(DateTime? dataRetorno, DateTime periodoInicio);

        DateTime RetornarPeriodoInicioAposFerias(FeriasPosicaoPeriodoViewModel periodoAquisitivo);
    }
}
