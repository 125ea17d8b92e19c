/*
 * Contract that builds a BtrOptions value for the Btrieve client from four directory and file
 * strings.
 */
using Telvorix.Core.Data.BtrieveClient.Config;

namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.Builder
{
    public interface IOptionsBuilders
    {
        BtrOptions CreateBtrOption(string arquivoDirG,
                                           string diretorioGps,
                                           string diretorioTemplate,
                                           string arquivoDirTemplete);
    }
}
