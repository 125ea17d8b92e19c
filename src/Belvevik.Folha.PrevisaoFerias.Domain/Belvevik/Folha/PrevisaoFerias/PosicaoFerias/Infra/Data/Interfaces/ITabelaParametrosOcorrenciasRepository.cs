/*
 * Declares a read of the occurrence parameter table for a pair of directories, returned as one
 * view model.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces
{
    public interface ITabelaParametrosOcorrenciasRepository
    {
        TabelaParametrosOcorrenciaViewModel RetornarTabelaParametros(string diretorioGps, string diretorioTemplate);
    }
}
