/*
 * Counts the absence inclusively from its own start to its own end, with the competence and
 * dismissal arguments unused. It records those dates as the window read back afterwards, and
 * differs from the Anterior strategy only in TipoCalculo.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using System;

namespace Belvevik.Folha.Afastamento.Domain.Implementations.Strategies
{
    public class AfastamentoCalculoInicioEFimService : IStrategyService
    {
        private DateTime _competenciaInicio;
        private DateTime _competenciaFim;

        public AfastamentoCalculo TipoCalculo => AfastamentoCalculo.InicioEFim;
        public DateTime CompetenciaInicio => _competenciaInicio;
        public DateTime CompetenciaFim => _competenciaFim;

        public int CalcularDias(DateTime afastamentoInicio, DateTime afastamentoFim, DateTime competenciaInicio, DateTime competenciaFim, bool funcionarioDemitidoMes)
        {
            _competenciaInicio = afastamentoInicio;
            _competenciaFim = afastamentoFim;
            
            // Same arithmetic as the Anterior strategy: 10 to 14 March gives 5.
            return (int)afastamentoFim.Subtract(afastamentoInicio).TotalDays + 1;
        }
    }
}
