/*
 * Entry point of the health process. A single "uploadlog" argument runs a one-off upload of all
 * log files and exits. Any other call takes a machine-wide mutex so that only one instance runs,
 * builds the dependency container, and starts the Guardian runner either interactively or as a
 * Windows service. Both paths go through Process, which must assign
 * AppConfig.Instance.CoreInjector before resolving anything.
 */
using System;
using System.Configuration;
using System.Net;
using System.Security.Permissions;
using System.Threading;
using Belvevik.Guardian.Client.Extensions;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using SimpleInjector;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Telvorix.Integra.Local.Application.Contracts.Enum;
using Telvorix.Integra.Local.CrossCutting.IoC;
using Telvorix.Integra.Local.Domain.Message.Command;
using Telvorix.Integra.Local.Health.Contracts;
using Telvorix.Integra.Local.Infra.Data.Message;

namespace Telvorix.Integra.Local.Health
{
    internal static class Program
    {
        private static string _appGuid = "C5690DDE-4C92-4104-93F0-FFE60AF3E405";

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.RemotingConfiguration)]
        public static void Main(string[] args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            // The upload command skips the mutex, so it can run while the service instance holds
            // it.
            if (args.Length == 1 && args[0] == "uploadlog")
            {
                Process(args, true);
                return;
            }

            using (var mutex = new Mutex(false, "Global\\" + _appGuid))
            {
                // A zero timeout tests the mutex without waiting. If another process owns it, an
                // interactive user is told so, and the process exits.
                if (!mutex.WaitOne(0, false))
                {
                    if (Environment.UserInteractive)
                    {
                        Console.WriteLine("Já existe uma instância do serviço em execução. Pressione ENTER para finalizar...");
                        Console.ReadLine();
                    }

                    return;
                }

                Process(args, false);
            }
        }

        private static void Process(string[] args, bool upload)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            // Adds TLS 1.2 to the enabled protocols while keeping whatever was already set.
            if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }

            var config = AppConfig.Instance;

            // Uses the singleton lifestyle and locates the domain and repository assemblies
            // through MessageCommand and MessageRepository. AddGuardian is given this assembly
            // with AppSettings as the setting lookup. The upload agent is registered for
            // IHealthLogFileUpload so that the upload command can resolve it.
            config.CoreInjector = CoreInjector.Init(new CoreInjectorOptions
            {
                Scope = Lifestyle.Singleton,
                DomainAssemblies = new[]
                {
                    typeof(MessageCommand).Assembly
                },
                RepositoryAssemblies = new[]
                {
                    typeof(MessageRepository).Assembly
                }
            })
                .AddGuardian(typeof(Program).Assembly, (string name) => ConfigurationManager.AppSettings[name])
                .AddBus()
                .AddCrossCutting(AppConfig.Instance)
                .AddRepository()
                .AddApplicationService()
                .Register<IHealthLogFileUpload, HealthLogFileUploadAgent>();

            if (upload)
            {
                // PassadoDoSempre with no day count asks for the full history. Failures propagate
                // out of Wait, and the success message is then not printed.
                AppConfig.Instance.CoreInjector.GetService<IHealthLogFileUpload>().UploadLogFiles(DateSelectionVM.PassadoDoSempre, null).Wait();
                Console.WriteLine("Processo executado com sucesso.");
                return;
            }

            var serviceProcess = AppConfig.Instance.CoreInjector.GetService<IGuardianRunner>();
            // Interactive runs need both a console session and AllowInteractive, which defaults to
            // false.
            if (Environment.UserInteractive && AppConfig.Instance.AllowInteractive)
            {
                serviceProcess.RunInteractive(args);
            }
            else
            {
                serviceProcess.Run();
            }
        }
    }
}
