/*
 * Declares a factory that builds a BtrOptions instance from two directory paths and two further
 * file arguments.
 */
using Telvorix.Core.Data.BtrieveClient.Config;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Builder
{
    public interface IOptionsBuilders
    {
        BtrOptions CreateBtrOption(string arquivoDirG, string diretorioGps, string diretorioTemplate, string arquivoDirTemplete);
    }
}
