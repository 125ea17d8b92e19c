/*
 * Contract for running agents on threads, each given a factory that turns an agent into its thread
 * body.
 */
using System;

namespace Belvevik.Guardian.Contracts.Interfaces.Builders
{
    public interface IThreadBuilder
    {
        void TryAdd(IGuardianAgent agent, Func<IGuardianAgent, Action> monitoring);

        void Stop(Action<string> log);

        void Restart(IGuardianAgent agent, Func<IGuardianAgent, Action> monitoring, Action<string> log);
    }
}
