/*
 * A single-consumer queue guarded by a monitor on the queue itself. BeginInvoke enqueues an action
 * and pulses; Run waits, dequeues, and runs the action. Dispose sets Stopped, clears the queue and
 * pulses so that Run wakes up and returns. The dispatcher pushes itself on the given stack, so
 * disposing the stack stops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using RenlaVan.Interfaces.Dispatchers;
using RenlaVan.Interfaces.Dispose;

namespace RenlaVan.Utilities.Dispatchers
{
    /// <summary>
    /// Runs queued actions in order on one background thread of its own. An action that throws is
    /// traced and the thread goes on; once disposed, queued actions are dropped and no more run.
    /// </summary>
    public sealed class Dispatcher : IDispatcher, IDisposable
    {
        /// <summary>
        /// This queue also serves as the lock and monitor object for Stopped.
        /// </summary>
        private readonly Queue<Action> Actions = new Queue<Action>();
        private readonly Thread Thread;
        private readonly string Description;
        private bool Stopped;

        public Dispatcher(IDisposeStack disposeStack, string name, string description)
        {
            Description = description;
            // As a background thread, it does not keep the process alive.
            Thread = new Thread(Run) { IsBackground = true, Name = name };
            Thread.Start();
            disposeStack.Push(this);
        }

        public void BeginInvoke(Action action)
        {
            lock (Actions)
            {
                if (Stopped)
                {
                    return;
                }

                Actions.Enqueue(action);
                // A single Pulse is enough, because only the one Run thread ever waits.
                Monitor.Pulse(Actions);
            }
        }

        private void Run()
        {
            while (true)
            {
                Action action;
                lock (Actions)
                {
                    // The loop re-checks both conditions after every wake-up, so a Pulse never
                    // leads to dequeuing from an empty queue.
                    while (!Stopped && Actions.Count == 0)
                    {
                        Monitor.Wait(Actions);
                    }

                    if (Stopped)
                    {
                        return;
                    }

                    action = Actions.Dequeue();
                }

                try
                {
                    // The action runs outside the lock, so it can call BeginInvoke or Dispose
                    // without blocking on itself.
                    action();
                }
                catch (Exception exception)
                {
                    Trace.TraceError($"{Description}: {exception}");
                }
            }
        }

        public void Dispose()
        {
            lock (Actions)
            {
                Stopped = true;
                Actions.Clear();
                Monitor.Pulse(Actions);
            }

            // When Dispose is called from an action on the dispatcher thread, the Join is skipped,
            // since a thread cannot join itself. The loop then ends at the Stopped check once that
            // action returns.
            if (Thread.CurrentThread != Thread)
            {
                Thread.Join();
            }
        }
    }
}
