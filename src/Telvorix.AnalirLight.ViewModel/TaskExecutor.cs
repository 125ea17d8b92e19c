/*
 * Adapts four shapes of async delegate to AsyncTaskExecutor, whose work function takes a
 * CancellationToken. Overloads without a result wrap the call and return null as the object
 * result. Overloads whose delegate takes no token ignore the executor's token, so that work cannot
 * see cancellation through it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.AnalirLight.Core.UI.ViewModel.Base;

namespace Telvorix.AnalirLight.ViewModel
{
    public static class TaskExecutor
    {
        public static AsyncTaskExecutor<object> Create(Func<Task> command)
        {
            return new AsyncTaskExecutor<object>(async token =>
            {
                await command();
                return null;
            });
        }

        public static AsyncTaskExecutor<TResult> Create<TResult>(Func<Task<TResult>> command)
        {
            return new AsyncTaskExecutor<TResult>(token => command());
        }

        public static AsyncTaskExecutor<object> Create(Func<CancellationToken, Task> command)
        {
            return new AsyncTaskExecutor<object>(async token =>
            {
                await command(token);
                return null;
            });
        }

        public static AsyncTaskExecutor<TResult> Create<TResult>(Func<CancellationToken, Task<TResult>> command)
        {
            return new AsyncTaskExecutor<TResult>(command);
        }
    }
}
