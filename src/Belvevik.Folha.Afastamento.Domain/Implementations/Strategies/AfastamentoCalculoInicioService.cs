/*
 * Counts days from the absence start to the competence end. When the employee was dismissed that
 * month, it counts only to the absence end instead. The recorded window stays afastamentoInicio to
 * competenciaFim in both cases.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Interfaces;
using System;

namespace Belvevik.Folha.Afastamento.Domain.Implementations.Strategies
{
    public class AfastamentoCalculoInicioService : IStrategyService
    {
        private DateTime _competenciaInicio;
        private DateTime _competenciaFim;

        public AfastamentoCalculo TipoCalculo => AfastamentoCalculo.Inicio;
        public DateTime CompetenciaInicio => _competenciaInicio;
        public DateTime CompetenciaFim => _competenciaFim;

        public int CalcularDias(DateTime afastamentoInicio, DateTime afastamentoFim, DateTime competenciaInicio, DateTime competenciaFim, bool funcionarioDemitidoMes)
        {
            _competenciaInicio = afastamentoInicio;
            _competenciaFim = competenciaFim;

            // For an absence starting 20 March in a competence ending 31 March, this gives 12;
            // with dismissal and an absence ending 25 March, it gives 6.
            return funcionarioDemitidoMes ? (int)afastamentoFim.Subtract(afastamentoInicio).TotalDays + 1 : 
                                            (int)competenciaFim.Subtract(afastamentoInicio).TotalDays + 1;
        }
    }
}
