/*
 * Stores a log entity in the database, given a file path, and returns an int.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.GravarArquivoDeLog;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IGravarArquivoDeLogRepository
    {
        int AdicionarLogNoBanco(GravarArquivoDeLogEntitie entity, string filePath);
    }
}
