/*
 * Agents and a service subclass placed in the test assembly so AddGuardian finds them. Each agent
 * records its thread name and signals Ran every 20 ms until cancelled, and the
 * GuardianServiceMonitor settings decide which agents start. TestService signals before and after
 * the base service's run, so the tests can see when the listeners run and when they stop.
 */
using System;
using System.Threading;
using Belvevik.Guardian.Contracts.Args;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Belvevik.Guardian.Contracts.Roots;

namespace Belvevik.Guardian.Tests
{
    // The test assembly stands for a program: its agents and its GuardianService subclass, found by AddGuardian.
    public abstract class TestAgent : IGuardianAgent
    {
        public ManualResetEventSlim Ran { get; } = new ManualResetEventSlim();

        public string ThreadName { get; private set; }

        public bool Ended { get; private set; }

        public string Name => GetType().Name;

        /// <summary>
        /// Ran is set on every pass, so waiters see it soon after start. A
        /// ThreadInterruptedException during the sleep is swallowed, so the loop ends only on
        /// cancellation.
        /// </summary>
        public void Execute(CancellationToken cancellationToken)
        {
            ThreadName = Thread.CurrentThread.Name;
            while (!cancellationToken.IsCancellationRequested)
            {
                Ran.Set();
                try { Thread.Sleep(20); } catch (ThreadInterruptedException) { }
            }
            Ended = true;
        }
    }

    public class PlainAgent : TestAgent { }

    /// <summary>
    /// InternalEnabled is true in the test settings, so this internal agent starts.
    /// </summary>
    [GuardianServiceMonitor("InternalEnabled")]
    internal class InternalAgent : TestAgent { }

    /// <summary>
    /// OffA is false but Absent is missing, and a missing name counts as on, so one enabled name is
    /// enough for the agent to start.
    /// </summary>
    [GuardianServiceMonitor("OffA|Absent")]
    public class EitherAgent : TestAgent { }

    /// <summary>
    /// Both names are false, so this agent doesn't start.
    /// </summary>
    [GuardianServiceMonitor("OffA|OffB")]
    public class OffAgent : TestAgent { }

    public class TestService : GuardianService
    {
        public TestService(IGuardianLogging logging, IGuardianThreadBuilder guardianThreadBuilder, Func<string, string> config)
            : base(logging, guardianThreadBuilder, config)
        {
            ServiceName = "Belvevik Serviço de integração (Teste)";
        }

        public ManualResetEventSlim Listening { get; } = new ManualResetEventSlim();

        public bool ListenersStopped { get; private set; }

        public override void Execute(CancellationToken cancellationToken)
        {
            // Set before the base run; the interactive test waits for this signal.
            Listening.Set();
            base.Execute(cancellationToken);
            // Set only after the base Execute returns on cancellation.
            ListenersStopped = true;
        }
    }
}
