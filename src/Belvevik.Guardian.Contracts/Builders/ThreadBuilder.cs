/*
 * Keeps one background thread per agent in a concurrent dictionary, keyed by the agent's type full
 * name. TryAdd starts a thread and records it. Restart removes and aborts the old thread before
 * adding a new one. Stop interrupts each recorded thread and joins it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Belvevik.Guardian.Contracts.Interfaces;
using Belvevik.Guardian.Contracts.Interfaces.Builders;

namespace Belvevik.Guardian.Contracts.Builders
{
    public class ThreadBuilder : IThreadBuilder
    {
        private readonly ConcurrentDictionary<string, Thread> _threads;

        public ThreadBuilder()
        {
            _threads = new ConcurrentDictionary<string, Thread>();
        }

        public void Restart(IGuardianAgent agent, Func<IGuardianAgent, Action> monitoring, Action<string> log)
        {
            var key = agent.GetType().FullName;

            // Only an agent with a recorded thread is restarted; an unknown key does nothing.
            if (_threads.TryRemove(key, out var thread))
            {
                try
                {
                    thread.Abort();

                    Thread.Sleep(TimeSpan.FromSeconds(1));

                    thread.Interrupt();
                }
                catch (Exception ex)
                {
                    log($"Ocorreu um erro ao tentar parar a thread {thread.Name}-{ex.Message}");
                }

                log($"Reiniciando o serviço {agent.Name}");

                TryAdd(agent, monitoring);
            }
        }

        public void Stop(Action<string> log)
        {
            foreach (Thread thread in _threads.Values)
            {
                thread.Interrupt();

                log($"Aguardando trabalho {thread.Name} finalizar...");

                // Waits at most 10 seconds per thread, so Stop can take up to 10 seconds times the
                // thread count.
                thread.Join(10000);
            }
        }

        public void TryAdd(IGuardianAgent agent, Func<IGuardianAgent, Action> monitoring)
        {
            var key = agent.GetType().FullName;

            var thread = new Thread(() =>
            {
                monitoring(agent)();
            })
            { IsBackground = true, Name = key };

            thread.Start();
            // The thread starts before it is recorded, and TryAdd keeps any existing entry, so a
            // second add under the same key runs an untracked thread.
            _threads.TryAdd(key, thread);
        }
    }
}
