/*
 * Runs a Windows service's work on a dedicated background thread that lives until stop is
 * requested. OnStart creates a fresh cancellation source, asks the thread builder to start under
 * the service name, then runs Execute on a thread named after the service. OnStop cancels that
 * token, stops the builder under the same name and joins the thread. StartInteractive and
 * StopInteractive call the same two hooks, so the service can also run outside the service control
 * manager.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;

namespace Belvevik.Guardian.Contracts.Roots
{
    /// <summary>
    /// Serviço do windows que executa os agentes do Guardian
    /// </summary>
    public abstract class GuardianService : ServiceBase, IGuardianService
    {
        private readonly IGuardianLogging _logging;
        private readonly IGuardianThreadBuilder _guardianThreadBuilder;
        private CancellationTokenSource _cancellationTokenSource;
        private Thread _executeThread;

        protected GuardianService(IGuardianLogging logging, IGuardianThreadBuilder guardianThreadBuilder, Func<string, string> config)
        {
            _logging = logging;
            _guardianThreadBuilder = guardianThreadBuilder;
            Config = config;
        }

        /// <summary>
        /// Configurações (appSettings)
        /// </summary>
        protected Func<string, string> Config { get; }

        /// <summary>
        /// Execução do serviço: aguarda o cancellation token
        /// </summary>
        public virtual void Execute(CancellationToken cancellationToken)
        {
            // The default body only blocks until the token from OnStart is cancelled, so an
            // override that never observes the token keeps OnStop waiting in Join.
            cancellationToken.WaitHandle.WaitOne();
        }

        public void StartInteractive(string[] args)
        {
            OnStart(args);
        }

        public void StopInteractive()
        {
            OnStop();
        }

        protected override void OnStart(string[] args)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;

            _guardianThreadBuilder.Start(ServiceName);

            _executeThread = new Thread(() =>
            {
                try
                {
                    Execute(cancellationToken);
                }
                catch (Exception ex)
                {
                    // An exception from Execute is logged under the service name and ends the
                    // thread, but nothing here stops the service.
                    _logging.TrackException(ServiceName, ex);
                }
            })
            { IsBackground = true, Name = ServiceName };
            _executeThread.Start();
        }

        protected override void OnStop()
        {
            // The null-conditional calls let OnStop run even if OnStart never did; cancelling
            // first releases Execute so the Join below can return.
            _cancellationTokenSource?.Cancel();
            _guardianThreadBuilder.Stop(ServiceName);
            _executeThread?.Join();
        }
    }
}
