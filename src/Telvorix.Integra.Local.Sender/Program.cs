/*
 * Entry point that allows only one sender process per machine, then builds the dependency
 * container and hands control to the Guardian runner. A named global mutex gates startup: a second
 * process exits, and it pauses for ENTER only when it runs in a console. After TLS 1.2 is enabled,
 * CoreInjector is set up with the singleton lifestyle and the message domain and repository
 * assemblies. The registrations are chained onto it, and the result is stored on
 * AppConfig.Instance before IGuardianRunner is resolved. The runner works inside the using block,
 * so the mutex stays held for the process's lifetime.
 */
using System;
using System.Configuration;
using System.ServiceProcess;
using System.Threading;

using System.Security;
using System.Security.Permissions;
using TelvoRix.Integra.Local.Sender;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Telvorix.Integra.Local.CrossCutting.IoC;
using Belvevik.Guardian.Client.Extensions;
using Telvorix.Integra.Local.Domain.Message.Command;
using Belvevik.Guardian.Contracts.Interfaces;
using Telvorix.Integra.Local.Infra.Data.Message;

using System.Net;

namespace TelvoRix.Integra.Local.Sender
{
    static class Program
    {
        /// <summary>
        /// This GUID forms the mutex name. Changing it would let an old and a new build run side by
        /// side.
        /// </summary>
        private static string _appGuid = "28B6DFE3-44CA-4C21-8640-3D3373E905BE";

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.RemotingConfiguration)]
        public static void Main(string[] args)
        {
            // The Global\ prefix makes the mutex visible across all sessions. Because
            // initiallyOwned is false, ownership comes only from the WaitOne call below.
            using (var mutex = new Mutex(false, $@"Global\{_appGuid}"))
            {
                // A zero timeout tests ownership without blocking. If another process holds the
                // mutex, this one returns at once.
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

                // OR-ing the flag in keeps any protocols that are already enabled rather than
                // replacing them.
                if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
                {
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                }

                AppConfig config = AppConfig.Instance;

                config.CoreInjector = CoreInjector.Init(
                    new CoreInjectorOptions { Scope = SimpleInjector.Lifestyle.Singleton, DomainAssemblies = new[] { typeof(MessageCommand).Assembly }, RepositoryAssemblies = new[] { typeof(MessageRepository).Assembly } })
                    .AddGuardian(typeof(Program).Assembly, name => ConfigurationManager.AppSettings[name])
                    .AddBus()
                    .AddCrossCutting(AppConfig.Instance)
                    .AddRepository()
                    .AddApplicationService();

                IGuardianRunner guardianRunner = AppConfig.Instance.CoreInjector.GetService<IGuardianRunner>();
                // Interactive mode needs both a console session and the AllowInteractive setting.
                // Otherwise the runner starts in its normal Run mode.
                if (Environment.UserInteractive && AppConfig.Instance.AllowInteractive)
                {
                    guardianRunner.RunInteractive(args);
                }
                else
                {
                    guardianRunner.Run();
                }
            }
        }
    }
}
