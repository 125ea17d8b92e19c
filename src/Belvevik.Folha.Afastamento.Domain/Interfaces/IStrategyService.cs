/*
 * One strategy per AfastamentoCalculo: each implementation counts leave days within a competência
 * window using its own rule.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using System;

namespace Belvevik.Folha.Afastamento.Domain.Interfaces
{
    public interface IStrategyService
    {
        /// <summary>
        /// funcionarioDemitidoMes lets the count change when the employee is dismissed during that
        /// month.
        /// </summary>
        int CalcularDias(DateTime afastamentoInicio, DateTime afastamentoFim, DateTime competenciaInicio, DateTime competenciaFim, bool funcionarioDemitidoMes);

        /// <summary>
        /// Get-only, so each implementation is bound to exactly one calculation type.
        /// </summary>
        AfastamentoCalculo TipoCalculo { get; }

        DateTime CompetenciaInicio { get; }

        DateTime CompetenciaFim { get; }
    }
}
