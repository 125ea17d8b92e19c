/*
 * Contract for starting and stopping a service's agent threads and restarting one by name; it is
 * disposable.
 */
using System;

namespace Belvevik.Guardian.Contracts.Interfaces.Builders
{
    /// <summary>
    /// GuardianBuilder
    /// </summary>
    public interface IGuardianThreadBuilder : IDisposable
    {
        void Start(string serviceName);

        void Stop(string serviceName);

        bool Restart(string agentName);
    }
}
