/*
 * Declares a single boolean setting read for the given directories and user.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces
{
    public interface IFeriasTabelaParametrosRepository
    {
        bool GetIndicadorDeduzFaltasHoras(string diretorioGps, string diretorioTemplate, string usuarioGap);
    }
}
