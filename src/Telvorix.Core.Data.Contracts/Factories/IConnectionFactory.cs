/*
 * Adds connection handling to transaction control; CreateCommand hands a command to a callback and
 * returns the callback's result.
 */
using System;
using System.Data;
using Telvorix.Core.Data.Contracts.Context;

namespace Telvorix.Core.Data.Contracts.Factories
{
    public interface IConnectionFactory : IDataTransaction
    {
        IDbConnection GetConnection();
        void PutConnection(IDbConnection connection);
        TId CreateCommand<TId>(Func<IDbCommand, TId> command);
    }
}
