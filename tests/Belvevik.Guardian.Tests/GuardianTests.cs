/*
 * Tests the wiring of the guardian host through AddGuardian, with settings read from an in-memory
 * dictionary. They cover the interactive run over this assembly's agents and service, the fallback
 * service for an assembly that has none, and log-level filtering. Each instance logs under its own
 * temp folder, which Dispose deletes. The first test swaps console input for a reader that answers
 * ENTER once the agents are seen running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belvevik.Guardian.Client.Extensions;
using Belvevik.Guardian.Client.Services;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using SimpleInjector;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Xunit;

namespace Belvevik.Guardian.Tests
{
    public class GuardianTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per instance keeps one test's log files out of another's.
        /// </summary>
        private readonly string _logPath = Path.Combine(Path.GetTempPath(), "guardian-tests-" + Guid.NewGuid().ToString("N"));

        private Func<string, string> Config(params string[] pairs)
        {
            // Defaults every test gets; OffA and OffB differ only in letter case, and both switch
            // OffAgent off.
            var settings = new Dictionary<string, string> { { "Log:Path", _logPath }, { "InternalEnabled", "true" }, { "OffA", "false" }, { "OffB", "False" } };
            // Extra arguments come as name, value pairs and override the defaults, e.g.
            // Config("Log:Level", "4") sets the log level.
            for (var i = 0; i < pairs.Length; i += 2) settings[pairs[i]] = pairs[i + 1];
            // Unknown names answer null, which the agent test shows counts as on.
            return name => settings.TryGetValue(name, out var value) ? value : null;
        }

        public void Dispose()
        {
            if (Directory.Exists(_logPath)) Directory.Delete(_logPath, true);
        }

        private static CoreInjector Injector() => CoreInjector.Init(new CoreInjectorOptions { Scope = Lifestyle.Singleton });

        [Fact]
        public void RunInteractive_RunsEnabledAgentsOnTheirThreadsUntilEnter()
        {
            var injector = Injector().AddGuardian(typeof(GuardianTests).Assembly, Config());
            var agents = injector.GetService<IEnumerable<IGuardianAgent>>().Cast<TestAgent>().ToList();
            var service = (TestService)injector.GetService<IGuardianService>();

            var runningAtEnter = false;
            var stdin = Console.In;
            // RunInteractive waits on ReadLine. Before that returns, the wait checks, allowing up
            // to 5 seconds for each signal, that every agent ran and the service is listening. It
            // also checks that the listeners haven't stopped yet.
            Console.SetIn(new EnterWhen(() => runningAtEnter = agents.All(a => a.Ran.Wait(5000)) && service.Listening.Wait(5000) && !service.ListenersStopped));
            try
            {
                injector.GetService<IGuardianRunner>().RunInteractive(new string[0]);
            }
            finally
            {
                // Real input is restored even if the run throws, so later tests read the real
                // console.
                Console.SetIn(stdin);
            }

            // abstract TestAgent and OffAgent (all its settings false) are not started; a missing setting counts as on
            Assert.Equal(new[] { "EitherAgent", "InternalAgent", "PlainAgent" }, agents.Select(a => a.Name).OrderBy(n => n));
            Assert.All(agents, a =>
            {
                Assert.True(a.Ran.IsSet);
                // Each agent ran on its own thread, named with the agent type's full name.
                Assert.Equal(a.GetType().FullName, a.ThreadName);
                // Ended shows the loop saw cancellation after ENTER.
                Assert.True(a.Ended);
            });
            Assert.True(runningAtEnter);
            Assert.True(service.ListenersStopped);
        }

        [Fact]
        public void AddGuardian_WithoutServiceInAssembly_RunsDefaultService()
        {
            // The core assembly has no GuardianService subclass and no agents.
            var injector = Injector().AddGuardian(typeof(CoreInjector).Assembly, Config());
            var service = injector.GetService<IGuardianService>();

            Assert.IsType<DefaultGuardianService>(service);
            // The default service is expected to carry CoreInjector's namespace as its name.
            Assert.Equal("Telvorix.Core.Infra.CrossCutting.IoC", service.ServiceName);
            Assert.Empty(injector.GetService<IEnumerable<IGuardianAgent>>());
            service.StartInteractive(new string[0]);
            service.StopInteractive();
        }

        [Fact]
        public void Logging_WritesOnlyFromConfiguredLevel()
        {
            // Level 4 drops Debug messages, while the warning and the exception are written.
            var logging = Injector().AddGuardian(typeof(CoreInjector).Assembly, Config("Log:Level", "4", "Log:Name", "teste.log"))
                .GetService<IGuardianLogging>();

            logging.Debug("Teste", "mensagem-debug");
            logging.Warning("Teste", "mensagem-aviso");
            logging.TrackException("Teste", new InvalidOperationException("falha-agente"));

            // Expects exactly one file under logs whose name starts with teste.
            var file = Directory.GetFiles(Path.Combine(_logPath, "logs"), "teste*.log").Single();
            string text;
            // Shared read-write access lets the read succeed even if the logger still has the file
            // open.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                text = reader.ReadToEnd();
            Assert.Contains("mensagem-aviso", text);
            Assert.Contains("falha-agente", text);
            Assert.DoesNotContain("mensagem-debug", text);
        }

        /// <summary>Console input whose ENTER comes once the wait is over.</summary>
        private class EnterWhen : TextReader
        {
            private readonly Action _wait;

            public EnterWhen(Action wait) => _wait = wait;

            /// <summary>
            /// Runs the wait on the reading thread, then returns an empty line, which acts as
            /// ENTER.
            /// </summary>
            public override string ReadLine()
            {
                _wait();
                return string.Empty;
            }
        }
    }
}
