/*
 * Declares a repository contract whose single method builds a GpsTabocoViewModel from a
 * ParametrosViewModel and an occurrence code string.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;

namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories
{
    public interface IGpsTabocoRepository
    {
        GpsTabocoViewModel GetTabelaOcorrencias(ParametrosViewModel parametros, string codigoOcorrencia);
    }
}
