/*
 * Entry point that allows only one running instance per machine, starts the OWIN web host, and
 * then runs the API service interactively or as a Windows service. The host must start before
 * ApiService is created, because starting it runs Startup, which sets the injector that the
 * service constructor reads. The host is disposed when the runner returns.
 */
using Microsoft.Owin.Hosting;
using System;
using System.Net;
using System.Threading;

namespace Telvorix.Integra.Local.API
{
    static class Program
    {
        private static string _appGuid = "C34530EE-4727-461D-B890-F6E632DCF1B7";

        public static void Main(string[] args)
        {
            using (Mutex mutex = new Mutex(false, "Global\\" + _appGuid))
            {
                // With a zero timeout, the process exits at once if another process already owns
                // the Global-named mutex; it waits for Enter first only when running
                // interactively.
                if (!mutex.WaitOne(0, false))
                {
                    if (Environment.UserInteractive)
                    {
                        Console.WriteLine("Já existe uma instância do serviço em execução. Pressione ENTER para finalizar...");
                        Console.ReadLine();
                    }
                    return;
                }

                if (args == null)
                    throw new ArgumentNullException(nameof(args));

                // The OR keeps any protocols already enabled and adds TLS 1.2.
                if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                using (WebApp.Start<Startup>(AppConfig.Instance.BaseAddress))
                {
                    Console.WriteLine("API Self-Host ...");
                    ApiService service = new ApiService();

                    // Interactive mode requires both an interactive session and AllowInteractive
                    // set in configuration.
                    if (Environment.UserInteractive && AppConfig.Instance.AllowInteractive)
                    {
                        Infra.IntegraRunner.RunInteractive(service, args);
                    }
                    else
                    {
                        Infra.IntegraRunner.Run(service);
                    }
                }
            }
        }
    }
}
