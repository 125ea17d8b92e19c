/*
 * Contract that reads a single GpsProOcorrenciasViewModel, holding one occurrence code string, for
 * a parameters object.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;


namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories
{
    public interface IGpsProOcorrenciasRepository
    {
        GpsProOcorrenciasViewModel GetProOcorrencias(ParametrosViewModel parametro);
    }
}
