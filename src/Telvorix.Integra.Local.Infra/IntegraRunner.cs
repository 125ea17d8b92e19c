/*
 * Hosts an IntegraService under the service manager, or in a console where it starts the service,
 * waits for ENTER or Ctrl+C and then stops it.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Executa um IntegraService pelo gerenciador de serviços (mono-service fora do Windows) ou no console.
    /// </summary>
    public static class IntegraRunner
    {
        public static void Run(IntegraService service)
        {
            ServiceBase.Run(service);
        }

        public static void RunInteractive(IntegraService service, string[] args)
        {
            var stop = new ManualResetEvent(false);
            ConsoleCancelEventHandler onCancel = (sender, e) =>
            {
                // Cancelling the Ctrl+C keeps the process alive, so the code after WaitOne still
                // stops the service.
                e.Cancel = true;
                stop.Set();
            };
            Console.CancelKeyPress += onCancel;
            // The thread is a background thread, so a ReadLine still waiting after Ctrl+C does not
            // keep the process running.
            new Thread(() =>
            {
                Console.ReadLine();
                stop.Set();
            })
            { IsBackground = true }.Start();

            service.StartInteractive(args);
            Console.WriteLine($"{service.ServiceName} em execução. Pressione ENTER ou Ctrl+C para finalizar...");
            stop.WaitOne();
            Console.CancelKeyPress -= onCancel;
            service.StopInteractive();
        }
    }
}
