using System.Threading;

namespace Belvevik.Guardian.Contracts.Interfaces
{
    /// <summary>
    /// Serviços para Monitoramento
    /// </summary>
    public interface IGuardianAgent
    {
        /// <summary>
        /// Nome
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Executa processo
        /// </summary>
        void Execute(CancellationToken cancellationToken);
    }
}
