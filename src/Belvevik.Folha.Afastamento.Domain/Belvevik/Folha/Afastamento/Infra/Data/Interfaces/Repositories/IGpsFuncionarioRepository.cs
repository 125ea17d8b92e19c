/*
 * Loads one employee record, found by company code and employee code, from the configured
 * directories.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;

namespace Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories
{
    public interface IGpsFuncionarioRepository
    {
        GpsFuncionarioViewModel GetModel(string empresaCodigo, string funcionarioCodigo);

        string DiretorioGps { get; set; }

        string DiretorioTemplate { get; set; }
    }
}
