/*
 * Runs a named-pipe server on its own thread. Each connection is read for one line, which goes to
 * the subclass's OnEvent together with a callback that writes one reply line on the same
 * connection. Subclasses can also send a line to another process's pipe and optionally read one
 * reply line back. Both sides name a pipe as an upper-case process name, a dot and the shared
 * suffix, so the server listens under this process's name and a client targets the name it is
 * given. StartListening must run first to store the token and start the thread. Cancelling the
 * token, or interrupting the thread through StopListening or Dispose, ends the loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Linq;
using System.Threading;
using Telvorix.Integra.Local.Application.Interfaces.Infra;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;

namespace Telvorix.Integra.Local.Application.AppServices.Infra
{
    public abstract class NamedPipeEventListenerAppService : IEventListenerAppService
    {
        private readonly string _pipeNameSufix;
        private readonly IIntegraLogger _logger;
        /// <summary>
        /// Computed once at construction. The server pipe is named from it, so senders must
        /// upper-case the target process name the same way.
        /// </summary>
        private readonly string _currentProcessNameUpperCase = GetCurrentProccessName().ToUpperInvariant();
        /// <summary>
        /// Stays the default token, which never cancels, until StartListening stores the caller's
        /// token.
        /// </summary>
        private CancellationToken _cancellationToken;
        private Thread _namedPipeServerThread;
        private bool _disposedValue;

        protected NamedPipeEventListenerAppService(string pipeNameSufix, IIntegraLogger logger)
        {
            _pipeNameSufix = pipeNameSufix ?? throw new ArgumentNullException(nameof(pipeNameSufix));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public virtual void StartListening(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
            // Each call starts a fresh thread. The token stored just above is read by that thread
            // on every loop pass.
            _namedPipeServerThread = new Thread(ExecuteNamedPipeServerHandlingError);
            _namedPipeServerThread.Start();
        }

        public virtual void StopListening()
        {
            try
            {
                // Interrupt raises ThreadInterruptedException at the thread's next blocking wait,
                // and the outer loop treats that as a stop. The field is cleared so that a later
                // call does nothing.
                _namedPipeServerThread?.Interrupt();
                _namedPipeServerThread = null;
            }
            catch (Exception)
            {
                // pass
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected static string GetCurrentProccessName()
        {
            // The Process object is disposed once its name has been read.
            using (var parentProcess = Process.GetCurrentProcess())
            {
                return parentProcess.ProcessName;
            }
        }

        /// <summary>
        /// data is the line read from the client and can be null if the client closed without
        /// writing one. The callback writes a reply line to the open connection. It must be used
        /// before OnEvent returns, because the stream is disposed right after.
        /// </summary>
        protected abstract void OnEvent(string data, Action<string> callback);

        /// <summary>
        /// Only interrupts the listener thread. The token is not cancelled and the thread field is
        /// kept.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _namedPipeServerThread?.Interrupt();
                }

                _disposedValue = true;
            }
        }

        protected void SendEvent(string eventData, string integraProcessUpperCase)
        {
           SendEvent(eventData, integraProcessUpperCase, false);
        }
        /// <summary>
        /// Returns the reply line. It returns null on timeout or failure, or when the server closes
        /// without answering.
        /// </summary>
        protected string SendRequestEvent(string eventData, string integraProcessUpperCase)
        {
            return SendEvent(eventData, integraProcessUpperCase, true);
        }

        /// <summary>
        /// Builds an observable from the given subscribe function and passes on only the latest
        /// value seen in each interval. Errors are logged instead of being rethrown. Disposing the
        /// returned object unsubscribes.
        /// </summary>
        protected IDisposable AddSampleToEvent<TArgs>(Func<IObserver<TArgs>, IDisposable> subscribe,
                                                      Action<TArgs> observer,
                                                      TimeSpan interval)
        {
            return Observable.Create<TArgs>(subscribe)
                             .Sample(interval)
                             .Subscribe(observer, ex => _logger.Error(GetType().Name, ex));
        }

        /// <summary>
        /// Connects to the pipe of the target process on the local machine and gives up after 2000
        /// ms. A timeout is logged as a warning, and any other failure is logged as an error. The
        /// result is null unless waitResult is set and a reply line was read.
        /// </summary>
        private string SendEvent(string eventData, string integraProcessUpperCase, bool waitResult)
        {
            _logger.Info(GetType().Name,
                             $"Enviando {eventData} para o processo {integraProcessUpperCase}.");

            try
            {
                using (var pipeClient = new NamedPipeClientStream(integraProcessUpperCase + "." + _pipeNameSufix))
                {
                    pipeClient.Connect(2000);
                    // The writer is flushed and never disposed, because disposing it would also
                    // close the pipe that the reply is read from.
                    StreamWriter streamWriter = new StreamWriter(pipeClient);
                    var message = eventData;
                    streamWriter.WriteLine(message);
                    streamWriter.Flush();

                    if (waitResult)
                    {
                        return new StreamReader(pipeClient).ReadLine();
                    }
                }
            }
            catch (TimeoutException)
            {
                _logger.Warning(GetType().Name,
                             $"Não foi possível enviar '{eventData}' para {integraProcessUpperCase}. Talvez o serviço esteja parado.");
            }
            catch (Exception ex)
            {
                _logger.Error(GetType().Name,
                             $"Falha ao enviar comando '{eventData}' para o processo {integraProcessUpperCase}.",
                             ex);
            }

            return null;
        }

        /// <summary>
        /// Restarts the server after any failure other than an interrupt and logs the failure. It
        /// stops on cancellation or when the thread is interrupted.
        /// </summary>
        private void ExecuteNamedPipeServerHandlingError()
        {
            while (!_cancellationToken.IsCancellationRequested)
            {
                try
                {
                    ExecuteNamedPipeServer();
                }
                catch (ThreadInterruptedException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.Error(GetType().Name, "Falha ao aguardar mensagens (pipe).", ex);
                }
            }
        }

        /// <summary>
        /// Waits for a client asynchronously so that the wait can be abandoned when the token is
        /// cancelled. The caller checks the token right after this returns.
        /// </summary>
        private void WaitForConnectionOrCancellationToken(NamedPipeServerStream serverStream)
        {
            Exception capturedException = null;
            var connectEvent = new AutoResetEvent(false);
            serverStream.BeginWaitForConnection(ar =>
            {
                try
                {
                    serverStream.EndWaitForConnection(ar);
                }
                catch (Exception ex)
                {
                    // The callback runs on another thread, so its exception is stored here and
                    // rethrown on the listener thread, where the outer loop logs it.
                    capturedException = ex;
                }

                connectEvent.Set();
            }, null);

            // Index 1 is the token's handle. Closing the stream releases the pending connection
            // wait so that the server can be left.
            if (WaitHandle.WaitAny(new[] { connectEvent, _cancellationToken.WaitHandle }) == 1)
            {
                serverStream.Close();
            }

            if (capturedException != null)
            {
                throw capturedException;
            }
        }

        /// <summary>
        /// Allows at most one server instance, so one client is served at a time. After each
        /// connection is handled, a new instance is created for the next client.
        /// </summary>
        private void ExecuteNamedPipeServer()
        {
            var serverName = _currentProcessNameUpperCase + "." + _pipeNameSufix;

            while (!_cancellationToken.IsCancellationRequested)
            {
                using (var serverStream = new NamedPipeServerStream(serverName,
                                                                    PipeDirection.InOut,
                                                                    1,
                                                                    PipeTransmissionMode.Byte,
                                                                    PipeOptions.Asynchronous))

                {
                    WaitForConnectionOrCancellationToken(serverStream);

                    if (_cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // The reader is not disposed, so the stream stays open for the reply written
                    // by the callback.
                    var messageRecebida = new StreamReader(serverStream);
                    var eventData = messageRecebida.ReadLine();
                    _logger.Info(GetType().Name, $"Evento pipe recebido: {eventData}");

                    OnEvent(eventData,
                            result =>
                            {
                                var streamWriter = new StreamWriter(serverStream);
                                streamWriter.WriteLine(result);
                                streamWriter.Flush();
                            });
                }
            }
        }
    }

}
