/*
 * Contract for adjusting an acquisition period's start against the admission date and its end
 * against its start; FaltasPeriodoFerias implements it.
 */
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Faltas
{
    public interface IFaltasPeriodoFerias
    {
        DateTime RetornarPeriodoInicio(DateTime periodoAquisitivoInicio, DateTime admissao);
        DateTime RetornarPeriodoFim(DateTime periodoAquisitivoInicio, DateTime periodoAquisitivoFim);
    }
}
