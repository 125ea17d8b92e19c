/*
 * Yields a single GpsDiasViewModel, located through the two directory properties.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;

namespace Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories
{
    public interface IGpsDiasRepository
    {
        GpsDiasViewModel GetModel();

        string DiretorioGps { get; set; }

        string DiretorioTemplate { get; set; }
    }
}
