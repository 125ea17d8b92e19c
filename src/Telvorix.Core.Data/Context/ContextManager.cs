using System;
using System.Data;
using Telvorix.Core.Data.Contracts.Context;
using Telvorix.Core.Data.Contracts.Factories;
using Telvorix.Core.Data.Factories;

namespace Telvorix.Core.Data.Context
{
    /// <summary>
    /// Gerenciador de contexto ADO.NET: cada <see cref="Make"/> é um novo comando; a transação pertence à thread que a iniciou.
    /// </summary>
    public class ContextManager : IContextManager
    {
        private readonly ConnectionFactory _connectionFactory;
        private readonly string _identitySql;

        public ContextManager(Func<IDbConnection> createConnection, string identitySql)
        {
            _connectionFactory = new ConnectionFactory(createConnection);
            _identitySql = identitySql;
        }

        public IDataTransaction DataTransaction => _connectionFactory;

        public IMakeFactory Make => new MakeFactory(_connectionFactory, _identitySql);

        public void Dispose() => _connectionFactory.Dispose();
    }
}
