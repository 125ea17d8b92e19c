/*
 * Contract for a single yes/no check on a parameters object.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Validations
{
    public interface IValidationsMedidaProvisoria936
    {
        bool ValidarParametrosPeriodoAquisitivoInicioFimComSuspensao(ParametrosViewModel parametros);
    }
}
