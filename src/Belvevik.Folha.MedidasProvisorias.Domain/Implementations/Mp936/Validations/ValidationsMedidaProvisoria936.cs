/*
 * Checks that a parameters object carries everything the employee occurrence query filters on.
 * That means a non-null object, non-empty company and employee codes, and both acquisition dates
 * set. Each check returns false at the first failure rather than throwing.
 */
using System;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Validations;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Validations
{
    public class ValidationsMedidaProvisoria936 : IValidationsMedidaProvisoria936
    {
        public bool ValidarParametrosPeriodoAquisitivoInicioFimComSuspensao(ParametrosViewModel parametros)
        {
            if (parametros == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(parametros.EmpresaCodigo))
            {
                return false;
            }

            if (string.IsNullOrEmpty(parametros.FuncionarioCodigo))
            {
                return false;
            }

            // An unset DateTime field equals DateTime.MinValue, so a date left at its default
            // fails here.
            if (DateTime.MinValue.Equals(parametros.PeriodoAquisitivoInicio))
            {
                return false;
            }

            if (DateTime.MinValue.Equals(parametros.PeriodoAquisitivoFinal))
            {
                return false;
            }

            return true;
        }
    }
}
