/*
 * Turns the current row of a data reader into either a typed entity or a sequence of column
 * name–value pairs.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Telvorix.Core.Data.Contracts.Factories
{
    public interface ICreateFactory : IDisposable
    {
        TEntity Create<TEntity>(IDataReader reader);
        IEnumerable<KeyValuePair<string, object>> Create(IDataReader reader);
    }
}
