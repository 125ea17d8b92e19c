/*
 * Fluent builder for one database command. The parameter methods and the procedure switch return
 * the factory itself for chaining, and then Execute or KeyValue run the query text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Telvorix.Core.Data.Contracts.Context;

namespace Telvorix.Core.Data.Contracts.Factories
{
    public interface IMakeFactory : IDisposable
    {
        /// <summary>
        /// Include starts a typed read context for TEntity instead of running the command directly.
        /// </summary>
        IDataContext<TEntity> Include<TEntity>();
        IMakeFactory AddParameter(string parameterName, object value);
        IMakeFactory AddParameter(string parameterName, object value, DbType type);
        IMakeFactory AddParameter(string parameterName, object value, DbType type, int size);
        IMakeFactory AddParameter(string parameterName, object value, DbType type, int size, ParameterDirection direction);
        IMakeFactory AddParameter(IDbDataParameter parameter);
        IMakeFactory UseProcedure();
        int Execute(string query);
        int Execute(string query, bool lastId);
        IEnumerable<IEnumerable<KeyValuePair<string, object>>> KeyValue(string query);
        TId Execute<TId>(string query);
        TId Execute<TId>(string query, bool lastId);
    }
}
