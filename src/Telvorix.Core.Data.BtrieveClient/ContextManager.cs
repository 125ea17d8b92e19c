/*
 * Pools btrieve connections by full file path and tracks a single transaction flag for all of
 * them. GetContext takes a pooled connection or creates one, and opens it when asked. SetContext
 * puts a connection back in its path's bag for reuse, so each GetContext should be paired with a
 * SetContext. BeginTransaction, Commit and RollBack each make one btrieve call and change the flag
 * only after that call succeeds.
 */
using System.Collections.Concurrent;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Contratcts;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Data;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient
{
    /// <summary>
    /// Guarda os arquivos abertos por caminho: cada operação pega uma conexão livre (ou abre uma nova)
    /// e a devolve ao terminar; as transações do btrieve valem para todas as conexões.
    /// </summary>
    public class ContextManager : IContextManager
    {
        private readonly ConcurrentDictionary<string, ConcurrentBag<IBtrConnection>> _connections =
            new ConcurrentDictionary<string, ConcurrentBag<IBtrConnection>>();
        /// <summary>
        /// Marked volatile so that IsTransaction sees the latest value written by any thread.
        /// </summary>
        private volatile bool _transaction;

        internal IBtrConnection GetContext(string fullPath, BtrFile file, bool open)
        {
            // GetOrAdd creates the bag on first use of a path. When the bag is empty, a new
            // connection is created, and it is not yet open.
            if (!_connections.GetOrAdd(fullPath, _ => new ConcurrentBag<IBtrConnection>()).TryTake(out var connection))
                connection = new BtrConnection(fullPath, file);

            // A connection returned through SetContext may not be open, so it is opened here when
            // open is true.
            if (open && connection.State != BtrConnectionState.Open)
                connection.Open();

            return connection;
        }

        internal void SetContext(string fullPath, IBtrConnection connection)
        {
            _connections.GetOrAdd(fullPath, _ => new ConcurrentBag<IBtrConnection>()).Add(connection);
        }

        public void BeginTransaction()
        {
            Call(Function.BeginConcurrentTransaction);
            _transaction = true;
        }

        public bool IsTransaction() => _transaction;

        public void Commit()
        {
            Call(Function.EndTransaction);
            _transaction = false;
        }

        public void RollBack()
        {
            Call(Function.AbortTransaction);
            _transaction = false;
        }

        private static void Call(Function function)
        {
            ushort length = 0;
            // Uses a throwaway position block and an empty data buffer, so the call is tied to no
            // open file.
            var status = BtrInteropServices.BTRCALL((short)function, new byte[128], new byte[0], ref length, new byte[BtrConstants.KeyBufferLen], 0, 0);
            // A nonzero status throws before the caller changes _transaction, so a failed call
            // leaves the flag as it was.
            if (status != BtrStatus.None)
                throw new BtrException(status);
        }
    }
}
