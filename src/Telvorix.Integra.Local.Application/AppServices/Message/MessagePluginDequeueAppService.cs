/*
 * Drains plugin message queues. The first call that passes the login check activates the queues
 * that already hold items. After that, each loop pass asks the load balancer for a queue with a
 * batch and starts a task that loads the messages and sends them to the plugin executor. The
 * number of running tasks is kept below threadsMax, and both threadsMax and the login are
 * refreshed every 30 seconds. When the queues run dry, the loop waits for a new-items
 * notification, a task completion or cancellation. Execute returns once every started task has
 * finished.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Core.Domain.Messages;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Application.Interfaces.Message;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Login.Command;
using Telvorix.Integra.Local.Domain.Message.Command;
using Telvorix.Integra.Local.Infra.Interfaces;

namespace Telvorix.Integra.Local.Application.AppServices.Message
{
    public class MessagePluginDequeueAppService : IMessagePluginDequeueAppService
    {
        /// <summary>
        /// 30 seconds in milliseconds. The running login check is repeated at this interval.
        /// </summary>
        private readonly int _loginCheckInterval = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
        private readonly int _threadsMaxCheckInterval = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
        private readonly IBusQueryHandler _busQueryHandler;
        private readonly IBusHandler _busHandler;
        private readonly IIntegraLogger _logger;
        private readonly IIntegraQueueLoadBalance _integraQueueLoadBalancer;
        /// <summary>
        /// One query instance is reused for every threads-limit lookup.
        /// </summary>
        private readonly MachineInfoQueryVM _machineInfoQueryVM = new MachineInfoQueryVM();
        /// <summary>
        /// Set by NotifyNewItemsArrived. As an auto-reset event, each Set releases one wait.
        /// </summary>
        private readonly AutoResetEvent _newMessagesToDequeueEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by every batch task when it finishes, whether it succeeded or failed.
        /// </summary>
        private readonly AutoResetEvent _itemCompletedEvent = new AutoResetEvent(false);
        private bool _disposedValue;
        /// <summary>
        /// Cleared only after a call gets past the login check, so queue activation waits for the
        /// first logged-in run.
        /// </summary>
        private bool _firstCall = true;

        public MessagePluginDequeueAppService(IBusQueryHandler busQueryHandler, 
                                              IBusHandler busHandler,
                                              IIntegraLogger logger,
                                              IIntegraQueueLoadBalance integraQueueLoadBalancer)
        {
            _busQueryHandler = busQueryHandler ?? throw new ArgumentNullException(nameof(busQueryHandler));
            _busHandler = busHandler ?? throw new ArgumentNullException(nameof(busHandler));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _integraQueueLoadBalancer = integraQueueLoadBalancer ?? throw new ArgumentNullException(nameof(integraQueueLoadBalancer));
        }

        public async Task Execute(MessagePluginDequeueVM viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // If the user is not logged in, the method returns before touching the queues, and
            // _firstCall stays set.
            if (!await CheckLogin(viewModel).ConfigureAwait(false))
            {
                _logger.Debug(GetType().Name, "Usuário não logado.");
                return;
            }

            if (_firstCall)
            {
                _logger.Info(GetType().Name, "Ativando as filas que possuem itens consultando a base de dados");
                ActivateQueuesWithItems();

                _firstCall = false;
            }

            // Clears signals left over from an earlier run, so a stale completion or notification
            // does not cut the first wait short.
            _itemCompletedEvent.Reset();
            _newMessagesToDequeueEvent.Reset();
            var threadsMax = GetThreadsMax(viewModel.DefaultThreadsNumber);
            var lastCheckThreadsMaxElapsedWatch = Stopwatch.StartNew();

            _logger.Info(GetType().Name, $"Limite de threads: {threadsMax}");

            var lastCheckLoginTimeElapsedWatch = Stopwatch.StartNew();
            var tasks = new List<Task>();

            do
            {
                if (viewModel.CancellationToken.IsCancellationRequested)
                {
                    _logger.Debug(GetType().Name, "Detectado que o token foi cancelado. Encerrando o processamento.");
                    break;
                }

                // Null means the balancer ran out of active queues, and each empty queue has
                // already been deactivated.
                var queueData = GetMessage();

                if (queueData == null)
                {
                    // Example: three tasks started and one still running means the loop waits and
                    // then retries the queues. If all three are done, the loop ends.
                    if (tasks.Any(task => !task.IsCompleted))
                    {
                        _logger.Debug(GetType().Name, "Acabaram os itens da fila porém ainda existem itens em processamento.");
                        WaitForNewItemsOrCompletion(viewModel, tasks);
                    }
                    else
                    {
                        _logger.Debug(GetType().Name, "Acabaram os itens da fila e todos os itens já processaram.");
                        break;
                    }
                }
                else
                {
                    _logger.Debug(GetType().Name, "Iniciando o processamento do itens obtidos.");

                    // Each batch runs on the thread pool. The finally block signals completion
                    // even if the batch throws.
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            await ExecuteQueueItem(viewModel, queueData, threadsMax).ConfigureAwait(false);
                        }
                        finally
                        {
                            _itemCompletedEvent.Set();
                        }
                    }));
                }

                // Short-circuit: the login is rechecked only when more than 30 seconds have passed
                // since the last check. A failed check ends the loop, and started tasks are still
                // awaited below.
                if (CheckStopWatchInterval(lastCheckLoginTimeElapsedWatch, _loginCheckInterval)
                    && !await CheckLogin(viewModel).ConfigureAwait(false))
                {
                    break;
                }

                if (CheckStopWatchInterval(lastCheckThreadsMaxElapsedWatch, _threadsMaxCheckInterval))
                {
                    threadsMax = GetThreadsMax(viewModel.DefaultThreadsNumber);
                }

                // Throttle. With threadsMax 4 and 4 tasks in the list, this blocks until one task
                // finishes and then removes it. Cancellation during the wait makes WaitAny throw
                // OperationCanceledException.
                while (tasks.Count >= threadsMax)
                {
                    tasks.RemoveAt(Task.WaitAny(tasks.ToArray(), viewModel.CancellationToken));
                }
            }
            while (!viewModel.CancellationToken.IsCancellationRequested);

            // Reached on an empty queue, on a lost login or on cancellation. Every task already
            // started is waited for.
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Wakes a pending wait for new items, so the loop can try the queues again.
        /// </summary>
        public void NotifyNewItemsArrived()
        {
            _newMessagesToDequeueEvent.Set();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _newMessagesToDequeueEvent?.Dispose();
                    _itemCompletedEvent?.Dispose();
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Example: at 31000 ms elapsed with an interval of 30000, the stopwatch restarts and true
        /// is returned. At 12000 ms the stopwatch resumes counting and false is returned.
        /// </summary>
        private static bool CheckStopWatchInterval(Stopwatch stopWatch, int interval)
        {
            stopWatch.Stop();

            if (stopWatch.ElapsedMilliseconds > interval)
            {
                stopWatch.Restart();
                return true;
            }

            stopWatch.Start();
            return false;
        }


        /// <summary>
        /// The list exists only to number the handles 0, 1 and 2. The array passed to WaitAny must
        /// keep the same order, or the indices would be misread.
        /// </summary>
        private void WaitForNewItemsOrCompletion(MessagePluginDequeueVM viewModel, List<Task> tasks)
        {
            var events = new List<WaitHandle>(3);
            var newItemsToDequeueEventIndex = ListAdd(events, _newMessagesToDequeueEvent);
            var completedTaskEventIndex = ListAdd(events, _itemCompletedEvent);
            var cancellationTokenRequestedEventIndex = ListAdd(events, viewModel.CancellationToken.WaitHandle);
            Func<int, bool> checkIsNewItemsToDequeueEvent = reasonIndex => reasonIndex == newItemsToDequeueEventIndex;
            Func<bool> checkAllTasksCompleted = () => !tasks.Any(task => !task.IsCompleted);
            Func<int, bool> checkIsCancellationTokenRequestedEvent = reasonIndex => reasonIndex == cancellationTokenRequestedEventIndex;
            var taskCompleted = false;

            do
            {
                var reason = WaitHandle.WaitAny(new WaitHandle[]
                {
                    _newMessagesToDequeueEvent,
                    _itemCompletedEvent,
                    viewModel.CancellationToken.WaitHandle
                });

                // The completed task returned by WaitAny is removed. Several completions may merge
                // into one auto-reset signal, so other finished tasks can stay in the list, and
                // the all-completed check still counts them as done.
                if (reason == completedTaskEventIndex)
                {
                    tasks.RemoveAt(Task.WaitAny(tasks.ToArray(), viewModel.CancellationToken));
                }

                // The wait ends when new items arrive, when every task has finished or when the
                // token is cancelled. Otherwise it keeps waiting for further completions.
                taskCompleted = checkIsNewItemsToDequeueEvent(reason)
                             || checkAllTasksCompleted()
                             || checkIsCancellationTokenRequestedEvent(reason);
            } while (!taskCompleted);
        }

        /// <summary>
        /// Returns the index at which the item was added.
        /// </summary>
        private int ListAdd<T>(List<T> list, T item)
        {
            list.Add(item);
            return list.Count - 1;
        }

        /// <summary>
        /// Errors are logged and not rethrown, so one failing batch does not stop the dequeue loop.
        /// If loading the data fails, the plugin is not run.
        /// </summary>
        private async Task ExecuteQueueItem(MessagePluginDequeueVM viewModel,
                                            MessagePluginQueueDataModel queueData,
                                            int threadsMax)
        {
            IEnumerable<MessageModel> messages = null;

            try
            {
                messages = GetMessagesData(queueData);
            }
            catch (Exception ex)
            {
                // An error message containing "404" is reported as a missing database, without the
                // exception.
                if (ex.Message.Contains("404"))
                {
                    _logger.Error(GetType().Name,
                                  $"Falha ao processar mensagens {string.Join(",", queueData.Ids)}. Base de dados {queueData.Database} não encontrada.");
                }
                else
                {
                    _logger.Error(GetType().Name,
                                  $"Falha ao processar mensagens {string.Join(",", queueData.Ids)}.",
                                  ex);
                }
            }

            if (messages != null)
            {
                try
                {
                    await ExecutePlugin(viewModel, queueData, messages, threadsMax).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger.Error(GetType().Name, $"Falha ao processar mensagens {string.Join(",", queueData.Ids)}.", ex);
                }
            }
        }

        /// <summary>
        /// Queries the queues with the prefix "plugin" and activates only those that report at
        /// least one item.
        /// </summary>
        private void ActivateQueuesWithItems()
        {
            var queuesInfo = _busQueryHandler.SendQuery<IntegraQueueInfoQueryVM, IEnumerable<IntegraQueueInfoResultVM>>(new IntegraQueueInfoQueryVM
                                                                                                                         {
                                                                                                                             Prefix = "plugin"
                                                                                                                         });
            var queueNames = queuesInfo.Where(queue => queue.ItemCount > 0)
                                       .Select(queue => queue.Name)
                                       .ToArray();
            _logger.Debug(GetType().Name, $"Filas com itens: {string.Join(", ", queueNames)}.");
            _integraQueueLoadBalancer.ActivateQueues(queueNames);
        }

        /// <summary>
        /// Loops over the queues the balancer returns. Example: if queue A returns null, A is
        /// deactivated with its key and Guid, and queue B is tried next. The first non-null batch
        /// is returned, or null once NextQueue has no value.
        /// </summary>
        private MessagePluginQueueDataModel GetMessage()
        {
            var queryVM = new IntegraQueueQueryVM();
            MessagePluginQueueDataModel queueData = null;
            KeyValuePair<string, Guid>? getResult;

            do
            {
                getResult = _integraQueueLoadBalancer.NextQueue();

                if (getResult.HasValue)
                {
                    queryVM.QueueName = getResult.Value.Key;

                    _logger.Debug(GetType().Name, $"Obtendo itens da fila {queryVM.QueueName}.");
                    var queryResult = _busQueryHandler.SendQuery<IntegraQueueQueryVM, string>(queryVM);

                    if (queryResult != null)
                    {
                        queueData = JsonConvert.DeserializeObject<MessagePluginQueueDataModel>(queryResult);
                        // Ids is read null-safely here. GetMessagesData and the error logs read it
                        // without a null check.
                        _logger.Debug(GetType().Name, $"{queueData.Ids?.Count()} item(ns) obtidos da fila {queryVM.QueueName}.");
                        break;
                    }

                    _logger.Debug(GetType().Name, $"Nenhum item da fila {queryVM.QueueName}.");
                    _integraQueueLoadBalancer.DeactivateQueue(getResult.Value.Key, getResult.Value.Value);
                }
            }
            while (getResult.HasValue);

            return queueData;
        }

        /// <summary>
        /// A PluginThreads value of 0 from machine info means none is configured, and the default
        /// is used instead.
        /// </summary>
        private byte GetThreadsMax(byte defaultThreadsNumber)
        {
            var machineInfoVM = _busQueryHandler.SendQuery<MachineInfoQueryVM, MachineInfoVM>(_machineInfoQueryVM);
            return machineInfoVM.PluginThreads == 0 ? defaultThreadsNumber : machineInfoVM.PluginThreads;
        }

        private async Task ExecutePlugin(MessagePluginDequeueVM viewModel,
                                         MessagePluginQueueDataModel queueData,
                                         IEnumerable<MessageModel> messages,
                                         int threadsMax)
        {
            _logger.Debug(GetType().Name, $"Executando plugin para as mensagens com IDs {string.Join(",", queueData.Ids)}.");

            // threadsMax and the token are passed on, so the executor works under the same limit
            // and the same cancellation.
            await _busHandler.SendCommand<MessagePluginExecutorCommand>(
                new MessagePluginExecutorCommand(
                    new MessagePluginExecutorModel
                    {
                        JwtTokenOptions = viewModel.JwtTokenOptions,
                        AdmEndpoint = viewModel.AdmEndpoint,
                        PluginPaths = viewModel.PluginPaths,
                        Messages = messages,
                        ThreadsMax = threadsMax,
                        CancellationToken = viewModel.CancellationToken 
                    })).ConfigureAwait(false);
        }

        private IEnumerable<MessageModel> GetMessagesData(MessagePluginQueueDataModel queueData)
        {
            _logger.Debug(GetType().Name,
                          $"Obtendo dados para as mensagens {string.Join(",", queueData.Ids.Select(id => id.ToString()))}.");

            // IncludeData and DecompressData ask for full, decompressed message bodies for every
            // ID in the batch.
            return _busQueryHandler.SendQuery<MessageQueryDetailBulkModel, IEnumerable<MessageModel>>(
                                                                            new MessageQueryDetailBulkModel
                                                                            {
                                                                                Database = queueData.Database,
                                                                                Ids = queueData.Ids,
                                                                                IncludeData = true,
                                                                                DecompressData = true
                                                                            });
        }

        /// <summary>
        /// The check is skipped when no grant type is configured. Otherwise a null login result
        /// means the user is not logged in.
        /// </summary>
        private async Task<bool> CheckLogin(MessagePluginDequeueVM viewModel)
        {
            if (viewModel.JwtTokenOptions.GrantType == Core.Domain.Models.JwtTokenGrantType.None)
            {
                return true;
            }

            var checkLoginResult = await _busHandler.SendCommand<LoginInfoModel, LoginCheckCommand>(
                                                         new LoginCheckCommand(viewModel.JwtTokenOptions))
                                                     .ConfigureAwait(false);
            return checkLoginResult != null;
        }
    }
}
