/*
 * Treats the whole competence as absent. It stores the competence bounds as the window and ignores
 * the absence dates and dismissal flag.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using System;

namespace Belvevik.Folha.Afastamento.Domain.Implementations.Strategies
{
    public class AfastamentoCalculoIntegralService : IStrategyService
    {
        private DateTime _competenciaInicio;
        private DateTime _competenciaFim;

        public AfastamentoCalculo TipoCalculo => AfastamentoCalculo.Integral;
        public DateTime CompetenciaInicio => _competenciaInicio;
        public DateTime CompetenciaFim => _competenciaFim;

        public int CalcularDias(DateTime afastamentoInicio, DateTime afastamentoFim, DateTime competenciaInicio, DateTime competenciaFim, bool funcionarioDemitidoMes)
        {
            _competenciaInicio = competenciaInicio;
            _competenciaFim = competenciaFim;

            // Returns the day number of the competence end, for example 28 for a competence ending
            // 28 February, not a date difference.
            return _competenciaFim.Day;
        }
    }
}
