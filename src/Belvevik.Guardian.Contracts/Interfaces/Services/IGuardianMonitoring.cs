using System;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.ValueObjects;

namespace Belvevik.Guardian.Contracts.Interfaces.Services
{
    /// <summary>
    /// Metodos que o monitoramento deve obrigatoriamente implementar
    /// </summary>
    public interface IGuardianMonitoring
    {
        /// <summary>
        /// Metodo que sera executado no inicio da execução monitore
        /// </summary>
        /// <param name="guardianAgent">servico monitorar</param>
        /// <param name="cancellationToken">cancelamento da execução</param>
        Task StartAsync(IGuardianAgent guardianAgent, CancellationToken cancellationToken);

        /// <summary>
        /// Metodo que sera executado no ultimo comando execução monitore
        /// </summary>
        /// <param name="guardianAgent">servico monitorar</param>
        /// <param name="cancellationToken">cancelamento da execução</param>
        Task StopAsync(IGuardianAgent guardianAgent, CancellationToken cancellationToken);

        /// <summary>
        /// Adicionar acção para ser executada quando chegar o comando
        /// </summary>
        /// <param name="onReset">A acção.</param>
        void AddEventReset(Func<string, bool> onReset);
        
        /// <summary>
        /// Reset Service
        /// </summary>
        /// <param name="clientName">nome do serviço a ser monitorado</param>
        Result Reset(string clientName);
    }
}
