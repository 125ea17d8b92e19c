/*
 * Gives each of three repository partial classes its own private connection field, declared here
 * apart from the rest of each class.
 */
using Telvorix.AnalirLight.Contracts.Persistence;

namespace Telvorix.AnalirLight.Persistence.Repositories
{
    // The connection each repository gets from its constructor.
    public partial class CacheRepository
    {
        private IDbConnection connectionInstance;
    }

    public partial class DeclaracaoArquivoCacheRepository
    {
        private IDbConnection connectionInstance;
    }

    public partial class DeclaracaoArquivoSincronizarRepository
    {
        private IDbConnection connectionInstance;
    }
}
