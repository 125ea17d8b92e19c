/*
 * Runs the Guardian service either under the Windows service control manager or from the console,
 * where it starts the service, waits for ENTER or Ctrl+C, then stops it.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Roots;

namespace Belvevik.Guardian.Client.Services
{
    /// <summary>
    /// Executa o serviço pelo gerenciador de serviços ou no console
    /// </summary>
    public class GuardianRunner : IGuardianRunner
    {
        private readonly GuardianService _service;

        public GuardianRunner(GuardianService service)
        {
            _service = service;
        }

        public void Run()
        {
            ServiceBase.Run(_service);
        }

        public void RunInteractive(string[] args)
        {
            var stop = new ManualResetEvent(false);
            ConsoleCancelEventHandler onCancel = (sender, e) =>
            {
                // Cancelling the event keeps Ctrl+C from ending the process, so StopInteractive
                // still runs after the wait.
                e.Cancel = true;
                stop.Set();
            };
            Console.CancelKeyPress += onCancel;
            // A background thread, so a pending ReadLine does not keep the process alive after
            // Ctrl+C.
            new Thread(() =>
            {
                Console.ReadLine();
                stop.Set();
            })
            { IsBackground = true }.Start();

            _service.StartInteractive(args);
            Console.WriteLine($"{_service.ServiceName} em execução. Pressione ENTER ou Ctrl+C para finalizar...");
            stop.WaitOne();
            Console.CancelKeyPress -= onCancel;
            _service.StopInteractive();
        }
    }
}
