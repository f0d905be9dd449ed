/*
 * Start calls Stop first, then starts one thread that waits Interval on its stop event, calls Bark
 * with the previous result and compares the success flags. A change from success to failure queues
 * Failed with the reason, and a change back queues Recovered, both on the dispatcher. Stop sets
 * the event and joins the thread while holding Sync.
 */
using System;
using System.Threading;
using RenlaVan.Interfaces.Dispatchers;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.Notifications;
using RenlaVan.Interfaces.Watchdog;
using RenlaVan.Utilities.Notifications;

namespace RenlaVan.Utilities.Watchdog
{
    /// <summary>
    /// Runs the bark every interval on a thread of its own, given the previous result, and raises
    /// Failed or Recovered on the dispatcher when the outcome changes.
    /// </summary>
    public sealed class Watchdog : IWatchdog, IWatchdogNotifications, IDisposable
    {
        private readonly object Sync = new object();
        private readonly string Name;
        /// <summary>
        /// Bark receives the previous result and returns the new one.
        /// </summary>
        private readonly Func<(bool success, string reason), (bool success, string reason)> Bark;
        private readonly TimeSpan Interval;
        private readonly IDispatcher Dispatcher;

        private Notification<string> Failed { get; } = (Notification<string>)nameof(Failed);
        private Notification Recovered { get; } = (Notification)nameof(Recovered);

        private Thread Thread;
        private ManualResetEvent StopEvent;

        public Watchdog(IDisposeStack disposeStack,
                        string name,
                        string description,
                        Func<(bool success, string reason), (bool success, string reason)> bark,
                        TimeSpan interval,
                        IDispatcher dispatcher)
        {
            // A name of "Acquisition" gives the thread name "Acquisition Watchdog".
            Name = $"{name} {nameof(Watchdog)}";
            Bark = bark;
            Interval = interval;
            Dispatcher = dispatcher;
            disposeStack.Push(this);
        }

        public IWatchdogNotifications Notifications => this;

        INotification<string> IWatchdogNotifications.Failed => Failed;
        INotification IWatchdogNotifications.Recovered => Recovered;

        public void Start(bool failed)
        {
            lock (Sync)
            {
                Stop();

                // The thread captures this local event, so it keeps waiting on its own event after
                // the field is replaced.
                var stopEvent = StopEvent = new ManualResetEvent(false);
                // With failed true, the starting result counts as a failure, so the first good
                // check raises Recovered; with failed false, the first failing check raises
                // Failed.
                var lastResult = (success: !failed, reason: string.Empty);
                Thread = new Thread(() =>
                {
                    // WaitOne returns false on timeout, which runs a check, and true once Set is
                    // called, which ends the loop; the first check therefore comes one Interval
                    // after Start.
                    while (!stopEvent.WaitOne(Interval))
                    {
                        var result = Bark(lastResult);
                        if (result.success && !lastResult.success)
                        {
                            // An unchanged outcome raises nothing; results of false, false, true
                            // raise a single Recovered, at the third check.
                            Dispatcher.BeginInvoke(Recovered.Raise);
                        }
                        else if (!result.success && lastResult.success)
                        {
                            Dispatcher.BeginInvoke(() => Failed.Raise(result.reason));
                        }

                        lastResult = result;
                    }
                }) { IsBackground = true, Name = Name };
                Thread.Start();
            }
        }

        /// <summary>
        /// Waits for a check in progress, so no check runs once this returns.
        /// </summary>
        public void Stop()
        {
            lock (Sync)
            {
                StopEvent?.Set();
                Thread?.Join();
                // The event is disposed only after Join, so the thread never waits on a disposed
                // event.
                StopEvent?.Dispose();
                StopEvent = null;
                Thread = null;
            }
        }

        public void Dispose() { Stop(); }
    }
}
