/*
 * Starts the receiver process. It makes sure only one instance runs per machine, turns on TLS 1.2,
 * builds the dependency container from AppConfig values, and then hands control to the Guardian
 * runner resolved from that container. AppConfig.Instance is read throughout and its CoreInjector
 * is assigned here, so the container must be built before the runner is resolved. The mutex stays
 * held for the whole run because the runner call sits inside its using block.
 */
using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using Belvevik.Guardian.Client.Extensions;
using SimpleInjector;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Telvorix.Integra.Local.CrossCutting.IoC;
using Telvorix.Integra.Local.Domain.Contracts.Infra;
using Telvorix.Integra.Local.Domain.Message.Command;
using Telvorix.Integra.Local.Infra;
using Telvorix.Integra.Local.Infra.Data.Message;

namespace Telvorix.Integra.Local.Receiver
{
    internal static class Program
    {
        private static string _appGuid = "93F14C0F-4085-4867-8D5B-F976591D0F35"; //Aplicação para Receiver (Integra local)

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.RemotingConfiguration)]
        public static void Main(string[] args)
        {
            // The Global\\ prefix makes the named mutex visible across Windows sessions, so a
            // second copy started from another session is also detected.
            using (var mutex = new Mutex(false, $"Global\\{_appGuid}"))
            {
                // A zero timeout tests ownership without waiting. A second instance exits at once
                // and pauses for ENTER only when a console user can see the message.
                if (!mutex.WaitOne(0, false))
                {
                    if (Environment.UserInteractive)
                    {
                        Console.WriteLine("Já existe uma instância do serviço em execução. Pressione ENTER para finalizar...");
                        Console.ReadLine();
                    }

                    return;
                }

                if (args == null) throw new ArgumentNullException(nameof(args));

                // The |= keeps any protocols that are already enabled and only adds TLS 1.2.
                if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                // A missing or relative endpoint is only logged. In that case webAdmEndpoint is
                // null, and it is still passed into the registered WebApiRequest.
                if (!Uri.TryCreate(AppConfig.Instance.WebAdmEndpoint, UriKind.Absolute, out var webAdmEndpoint))
                {
                    IntegraLogger.Instance.Error(typeof(Program).Name, "WebAdmEndpoint não configurado.");
                }

                var injectorOptions = new CoreInjectorOptions()
                {
                    Scope = Lifestyle.Singleton,
                    DomainAssemblies = new Assembly[] { typeof(MessageCommand).Assembly },
                    RepositoryAssemblies = new Assembly[] { typeof(MessageRepository).Assembly },
                };

                AppConfig.Instance.CoreInjector = CoreInjector.Init(injectorOptions)
                .AddGuardian(typeof(Program).Assembly, name => ConfigurationManager.AppSettings[name])
                .AddBus()
                .AddCrossCutting(AppConfig.Instance, () => new PluginPoolConfig()
                {
                    PluginPoolInstancesMax = AppConfig.Instance.PluginPoolInstancesMax,
                    PluginPoolInstancesMin = AppConfig.Instance.PluginPoolInstancesMin,
                })
                .AddRepository()
                .AddApplicationService()
                .Register(() => new WebApiRequest()
                {
                    JwtTokenOptions = AppConfig.Instance.JwtTokenOptions,
                    AdmEndpoint = webAdmEndpoint,
                })
                ;

                // AppDomain.MonitoringIsEnabled can only be switched on within a process, never
                // back off.
                if (AppConfig.Instance.AppDomainMonitoringEnabled)
                    AppDomain.MonitoringIsEnabled = true;

                var runner = AppConfig.Instance.CoreInjector.GetService<Belvevik.Guardian.Contracts.Interfaces.IGuardianRunner>();

                if (Environment.UserInteractive && AppConfig.Instance.AllowInteractive)
                {
                    runner.RunInteractive(args);
                }
                else
                {
                    runner.Run();
                }
            }
        }
    }
}
