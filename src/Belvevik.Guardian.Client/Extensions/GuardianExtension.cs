/*
 * Wires Guardian into a CoreInjector by scanning the given assembly: its concrete IGuardianAgent
 * classes become a singleton collection, and its first GuardianService subclass, or
 * DefaultGuardianService when none exists, becomes the service. Logging, monitoring, thread
 * builders and the runner are singletons, and the config function itself is registered so these
 * classes can take it as a dependency.
 */
using System;
using System.Linq;
using System.Reflection;
using Belvevik.Guardian.Client.Configs;
using Belvevik.Guardian.Client.Services;
using Belvevik.Guardian.Contracts.Args;
using Belvevik.Guardian.Contracts.Builders;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Configs;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Belvevik.Guardian.Contracts.Roots;
using SimpleInjector;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.Guardian.Client.Extensions
{
    public static class GuardianExtension
    {
        /// <summary>
        /// Registra o Guardian: configurações, log, monitoramento, os agentes e o serviço do assembly, e o runner
        /// </summary>
        public static CoreInjector AddGuardian(this CoreInjector coreInjector, Assembly agentsAssembly, Func<string, string> config)
        {
            var types = agentsAssembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract).ToArray();
            // Agent selection runs once here against the current settings, so a later change to a
            // monitor setting does not alter which agents are registered.
            var agents = types.Where(t => typeof(IGuardianAgent).IsAssignableFrom(t) && IsEnabled(t, config)).ToArray();
            var serviceType = types.FirstOrDefault(t => typeof(GuardianService).IsAssignableFrom(t)) ?? typeof(DefaultGuardianService);

            return coreInjector
                .Register(() => config, Lifestyle.Singleton)
                .Register<IGuardianLoggingConfig, GuardianLoggingConfig>(Lifestyle.Singleton)
                .Register<IGuardianLogging, GuardianLogging>(Lifestyle.Singleton)
                .Register<IGuardianMonitoring, GuardianMonitoring>(Lifestyle.Singleton)
                .Register<IThreadBuilder, ThreadBuilder>(Lifestyle.Singleton)
                .Register<IGuardianThreadBuilder, GuardianThreadBuilder>(Lifestyle.Singleton)
                .Register<IGuardianRunner, GuardianRunner>(Lifestyle.Singleton)
                .Register(container =>
                {
                    container.Collection.Register(typeof(IGuardianAgent), agents.Select(t => Lifestyle.Singleton.CreateRegistration(t, container)));

                    var service = Lifestyle.Singleton.CreateRegistration(serviceType, container);
                    // One registration serves both GuardianService and IGuardianService, so both
                    // resolve to the same singleton instance.
                    container.AddRegistration(typeof(GuardianService), service);
                    container.AddRegistration(typeof(IGuardianService), service);
                    // Fires for DefaultGuardianService and types derived from it, not for other
                    // GuardianService subclasses, which get no name from here.
                    container.RegisterInitializer<DefaultGuardianService>(s => s.ServiceName = agentsAssembly.GetName().Name);
                });
        }

        /// <summary>
        /// Um agente com [GuardianServiceMonitor("A|B")] roda se alguma das configurações não for false (ausente vale true)
        /// </summary>
        private static bool IsEnabled(Type agent, Func<string, string> config)
        {
            var monitor = agent.GetCustomAttribute<GuardianServiceMonitorAttribute>();
            // Example: with [GuardianServiceMonitor("A|B")], A set to false and B missing, the
            // agent runs; it is skipped only when every name reads as false. Names are not trimmed
            // before lookup.
            return monitor == null || monitor.Name.Split('|').Any(name => !bool.TryParse(config(name), out var enabled) || enabled);
        }
    }
}
