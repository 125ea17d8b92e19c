using System;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Identificador da execução atual do processo (sessão): os arquivos temporários são marcados com ele e
    /// a recuperação trata os de outra sessão como de uma execução anterior.
    /// </summary>
    public static class GuidInitializationGenerator
    {
        private static readonly Guid _sessionGuid = Guid.NewGuid();

        public static Guid SessionGuid => _sessionGuid;

        public static void Initialize()
        {
            // o guid da sessão é criado na carga do tipo, que esta chamada garante antes do primeiro uso
        }

        public static bool IsCurrentSession(Guid guid) => guid == _sessionGuid;
    }
}
