/*
 * Builds and runs one command. Parameters accumulate in the order added, UseProcedure switches the
 * command type, and Run sets the text, type and parameters on a command from the connection
 * factory before calling the delegate. Execute runs a non-query and can follow it with the
 * identity query on the same command, converting the result through DataContext.ToType. Include
 * gives this same factory to a DataContext, so its parameters and command type are shared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telvorix.Core.Data.Context;
using Telvorix.Core.Data.Contracts.Composition;
using Telvorix.Core.Data.Contracts.Context;
using Telvorix.Core.Data.Contracts.Factories;

namespace Telvorix.Core.Data.Factories
{
    /// <summary>
    /// Monta um comando: parâmetros posicionais na ordem em que são adicionados, e o executa.
    /// </summary>
    public class MakeFactory : IMakeFactory
    {
        private readonly IConnectionFactory _connectionFactory;
        private readonly string _identitySql;
        /// <summary>
        /// Parameters are kept after each run, so a later Execute or Read on the same factory sends
        /// them again until Dispose clears them.
        /// </summary>
        private readonly List<DataParameters> _parameters = new List<DataParameters>();
        private CommandType _commandType = CommandType.Text;

        public MakeFactory(IConnectionFactory connectionFactory, string identitySql)
        {
            _connectionFactory = connectionFactory;
            _identitySql = identitySql;
        }

        /// <summary>
        /// The new context shares this factory, including any parameters already added.
        /// </summary>
        public IDataContext<TEntity> Include<TEntity>() => new DataContext<TEntity>(this);

        public IMakeFactory AddParameter(string parameterName, object value) =>
            Add(new DataParameters(parameterName, Plain(value)));

        public IMakeFactory AddParameter(string parameterName, object value, DbType type) =>
            Add(new DataParameters(parameterName, Plain(value), type));

        public IMakeFactory AddParameter(string parameterName, object value, DbType type, int size) =>
            Add(new DataParameters(parameterName, Plain(value), type, size));

        public IMakeFactory AddParameter(string parameterName, object value, DbType type, int size, ParameterDirection direction) =>
            Add(new DataParameters(parameterName, Plain(value), type, size, direction));

        public IMakeFactory AddParameter(IDbDataParameter parameter) => Add(new DataParameters(parameter));

        public IMakeFactory UseProcedure()
        {
            // This setting applies to every later command from this factory, including Read
            // through an Include context.
            _commandType = CommandType.StoredProcedure;
            return this;
        }

        public int Execute(string query) => Execute<int>(query, false);

        public int Execute(string query, bool lastId) => Execute<int>(query, lastId);

        public TId Execute<TId>(string query) => Execute<TId>(query, false);

        public TId Execute<TId>(string query, bool lastId) => Run(query, command =>
        {
            // Without lastId, the result is the affected-row count from ExecuteNonQuery, e.g. 3
            // converted to TId.
            object result = command.ExecuteNonQuery();
            if (lastId)
            {
                // Parameters and the procedure type are cleared because the identity text takes
                // none; it runs on the same connection as the insert.
                command.Parameters.Clear();
                command.CommandType = CommandType.Text;
                command.CommandText = _identitySql;
                result = command.ExecuteScalar();
            }
            return (TId) DataContext<TId>.ToType(result, typeof(TId));
        });

        public IEnumerable<IEnumerable<KeyValuePair<string, object>>> KeyValue(string query) => Run(query, command =>
        {
            var rows = new List<IEnumerable<KeyValuePair<string, object>>>();
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    var row = new List<KeyValuePair<string, object>>();
                    for (var i = 0; i < reader.FieldCount; i++)
                        row.Add(new KeyValuePair<string, object>(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i)));
                    rows.Add(row);
                }
            return rows;
        });

        /// <summary>
        /// Parameters are created again on every command, since each call may get a different
        /// connection.
        /// </summary>
        internal T Run<T>(string query, Func<IDbCommand, T> run) => _connectionFactory.CreateCommand(command =>
        {
            command.CommandText = query;
            command.CommandType = _commandType;
            foreach (var parameter in _parameters) parameter.CreateParameter(command);
            return run(command);
        });

        private IMakeFactory Add(DataParameters parameter)
        {
            _parameters.Add(parameter);
            return this;
        }

        /// <summary>
        /// Enum values are sent as their underlying integer, e.g. an int-based enum member with
        /// value 2 is sent as 2; other values pass unchanged.
        /// </summary>
        private static object Plain(object value) =>
            value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;

        public void Dispose() => _parameters.Clear();
    }
}
