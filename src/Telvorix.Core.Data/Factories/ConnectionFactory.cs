/*
 * Hands out database connections. With no transaction on the current thread, each command gets a
 * newly opened connection that is disposed afterwards; inside a transaction, every command reuses
 * the transaction's connection. The transaction is held in a ThreadLocal, so BeginTransaction, the
 * commands, and Commit or RollBack must all run on the same thread.
 */
using System;
using System.Data;
using System.Threading;
using Telvorix.Core.Data.Contracts.Factories;

namespace Telvorix.Core.Data.Factories
{
    /// <summary>
    /// Abre uma conexão por comando, ou usa a da transação aberta pela thread corrente.
    /// </summary>
    public class ConnectionFactory : IConnectionFactory
    {
        private readonly Func<IDbConnection> _createConnection;
        /// <summary>
        /// One slot per thread: a transaction begun on one thread is invisible to commands on
        /// another, which open their own connections.
        /// </summary>
        private readonly ThreadLocal<IDbTransaction> _transaction = new ThreadLocal<IDbTransaction>();

        public ConnectionFactory(Func<IDbConnection> createConnection)
        {
            _createConnection = createConnection;
        }

        public IDbConnection GetConnection()
        {
            if (_transaction.Value != null) return _transaction.Value.Connection;

            var connection = _createConnection();
            connection.Open();
            return connection;
        }

        public void PutConnection(IDbConnection connection)
        {
            // Disposes only connections not owned by this thread's transaction; that connection
            // stays open until End.
            if (_transaction.Value?.Connection != connection) connection.Dispose();
        }

        public TId CreateCommand<TId>(Func<IDbCommand, TId> command)
        {
            var connection = GetConnection();
            try
            {
                using (var dbCommand = connection.CreateCommand())
                {
                    // This is null outside a transaction; otherwise it enlists the command in the
                    // open transaction.
                    dbCommand.Transaction = _transaction.Value;
                    return command(dbCommand);
                }
            }
            finally
            {
                PutConnection(connection);
            }
        }

        public void BeginTransaction()
        {
            // A second BeginTransaction on the same thread is ignored, so the first Commit or
            // RollBack ends the only transaction.
            if (_transaction.Value != null) return;

            _transaction.Value = GetConnection().BeginTransaction();
        }

        public void Commit() => End(transaction => transaction.Commit());

        public void RollBack() => End(transaction => transaction.Rollback());

        private void End(Action<IDbTransaction> end)
        {
            var transaction = _transaction.Value;
            if (transaction == null) return;

            // The slot is cleared before ending, so even if Commit throws, the next command on
            // this thread opens a new connection.
            _transaction.Value = null;
            // The connection is captured first because a transaction's Connection may be null once
            // it has been committed or rolled back.
            var connection = transaction.Connection;
            try
            {
                end(transaction);
            }
            finally
            {
                transaction.Dispose();
                connection?.Dispose();
            }
        }

        public void Dispose() => _transaction.Dispose();
    }
}
