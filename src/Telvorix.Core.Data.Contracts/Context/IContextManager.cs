/*
 * Exposes transaction control and the query-building factory under one disposable object.
 */
using System;
using Telvorix.Core.Data.Contracts.Factories;

namespace Telvorix.Core.Data.Contracts.Context
{
    public interface IContextManager : IDisposable
    {
        IDataTransaction DataTransaction { get; }
        IMakeFactory Make { get; }
    }
}
