/*
 * Carries the inputs of one calculation. Strings default to empty and dates to DateTime.MinValue,
 * so no property starts as null, and an unset period bound reads as MinValue.
 */
using System;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros
{
    public class ParametrosViewModel
    {
        public string DiretorioProEmp { get; set; } = string.Empty;

        public string DiretorioTempletes { get; set; } = string.Empty;

        public string EmpresaCodigo { get; set; } = string.Empty;

        public string FuncionarioCodigo { get; set; } = string.Empty;
        public DateTime PeriodoAquisitivoInicio { get; set; } = DateTime.MinValue;
        public DateTime PeriodoAquisitivoFinal { get; set; } = DateTime.MinValue;
        public bool PeriodoAquisitivoComFerias { get; set; }
    }
}
