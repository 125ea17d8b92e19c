/*
 * Returns the Horarios for a company and journey code, using the dirP and dirG arguments.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Btrieve
{
    public interface IGpsJornSemanalRepository
    {
        Horarios RetornarHorario(string dirP, string dirG, string empresaCodigo, string jornadaCodigo);
    }
}
