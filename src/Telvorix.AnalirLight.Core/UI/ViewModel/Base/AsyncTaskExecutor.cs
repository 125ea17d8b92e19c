/*
 * Wraps an async function as a command that reports itself busy while running and keeps the last
 * result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.AnalirLight.Contracts.UI;

namespace Telvorix.AnalirLight.Core.UI.ViewModel.Base
{
    /// <summary>
    /// An awaitable command: runs its task once at a time and keeps the last result.
    /// </summary>
    public class AsyncTaskExecutor<TResult> : IRelayAsyncCommand
    {
        private readonly Func<CancellationToken, Task<TResult>> _command;
        private CancellationTokenSource _cancellation;

        public AsyncTaskExecutor(Func<CancellationToken, Task<TResult>> command)
        {
            _command = command;
        }

        public event EventHandler CanExecuteChanged;

        public TResult Result { get; private set; }

        /// <summary>
        /// Busy is tracked by whether a cancellation source exists rather than by a flag, and
        /// CanExecute is false while one does.
        /// </summary>
        public bool IsExecuting => _cancellation != null;

        public bool CanExecute(object parameter) => !IsExecuting;

        /// <summary>
        /// The async void form lets the command interface start the task; an exception from the
        /// command surfaces here with no awaiting caller, while ExecuteAsync passes it to its
        /// awaiter.
        /// </summary>
        public async void Execute(object parameter) => await ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter)
        {
            // ExecuteAsync does not check CanExecute, so a direct second call replaces the source.
            // The finally block clears it and raises CanExecuteChanged even when the command
            // throws, and Result then keeps its previous value.
            _cancellation = new CancellationTokenSource();
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                Result = await _command(_cancellation.Token);
            }
            finally
            {
                _cancellation = null;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
