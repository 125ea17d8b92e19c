using Telvorix.Core.Application.Interfaces;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive
{
    /// <summary>
    /// Implementa a interface de unidade de trabalho de transações.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        #region Membos

        /// <summary>
        /// Objeto que representa o gerenciador das conexões.
        /// </summary>
        private readonly IContextManager _connectionManager;

        #endregion

        /// <summary>
        /// Cria uma instancia da classe <see cref="UnitOfWork"/>.
        /// </summary>
        /// <param name="connectionManager">Referência o objeto que representa o gerenciador das conexões.</param>
        public UnitOfWork(IContextManager connectionManager)
        {
            _connectionManager = connectionManager;
        }

        /// <summary>
        /// Inicia uma transação.
        /// </summary>
        public void BeginTransaction()
        {
            // All three methods act on the context manager's DataTransaction. Commit and RollBack
            // end the transaction begun here, so BeginTransaction is called first.
            _connectionManager.DataTransaction.BeginTransaction();
        }

        /// <summary>
        /// Confirma a transação.
        /// </summary>
        public void Commit()
        {
            _connectionManager.DataTransaction.Commit();
        }

        /// <summary>
        /// Cancela a transação.
        /// </summary>
        public void RollBack()
        {
            _connectionManager.DataTransaction.RollBack();
        }
    }
}
