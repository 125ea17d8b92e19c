/*
 * Transaction control: begin, roll back or commit, with release through Dispose.
 */
using System;

namespace Telvorix.Core.Data.Contracts.Context
{
    public interface IDataTransaction : IDisposable
    {
        void BeginTransaction();
        void RollBack();
        void Commit();
    }
}
