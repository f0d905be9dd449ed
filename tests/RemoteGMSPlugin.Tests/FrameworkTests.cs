/*
 * Tests the shared utilities without a server: the order in which DisposeStack disposes, how a
 * Notification subscription ends with its DisposeStack, the order and thread of Dispatcher
 * actions, and which reports Watchdog sends. The Dispatcher and Watchdog tests put both on one
 * DisposeStack, which a using declaration disposes when the test returns. Results from other
 * threads are taken from a BlockingCollection with a timeout, so a missing result fails the test
 * instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using RenlaVan.Utilities.Dispatchers;
using RenlaVan.Utilities.Dispose;
using RenlaVan.Utilities.Notifications;
using RenlaVan.Utilities.Watchdog;
using Xunit;

namespace RenlaVan.Tests
{
    public class FrameworkTests
    {
        private static readonly TimeSpan Bound = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Records its own disposal, so a test can read the order in which a stack disposed its
        /// items.
        /// </summary>
        private sealed class Disposable : IDisposable
        {
            private readonly Action OnDispose;
            public Disposable(Action onDispose) { OnDispose = onDispose; }
            public void Dispose() { OnDispose(); }
        }

        [Fact]
        public void DisposeStack_DisposesLastPushedFirst_DisposeItemTakesOneOff_AndStaysUsable()
        {
            var disposed = new List<string>();
            var stack = new DisposeStack();
            stack.Push(new Disposable(() => disposed.Add("a")));
            var b = stack.Push(new Disposable(() => disposed.Add("b")));
            stack.Push(new Disposable(() => disposed.Add("c")));

            stack.DisposeItem(b);
            Assert.Equal(new[] { "b" }, disposed);

            // The items left go last pushed first, c and then a, and b is not disposed a second
            // time.
            stack.DisposeStackItf.DisposeAll();
            Assert.Equal(new[] { "b", "c", "a" }, disposed);

            // Pushing still works after DisposeAll, and Dispose then disposes d.
            stack.Push(new Disposable(() => disposed.Add("d")));
            stack.Dispose();
            Assert.Equal(new[] { "b", "c", "a", "d" }, disposed);
        }

        [Fact]
        public void Notification_IsNoLongerRaisedToADisposedSubscription()
        {
            var notification = (Notification<int>)"Test";
            var subscriptions = new DisposeStack();
            var received = new List<int>();
            notification.Associate(subscriptions, received.Add);

            // The list is checked without a wait, so this test takes Raise to call the handler
            // before it returns.
            notification.Raise(1);
            subscriptions.Dispose();
            notification.Raise(2);

            Assert.Equal(new[] { 1 }, received);
        }

        [Fact]
        public void Dispatcher_RunsActionsInOrderOnItsOwnThread_AndGoesOnAfterOneThrows()
        {
            using var stack = new DisposeStack();
            var dispatcher = new Dispatcher(stack, "TestDispatcher", "Test");
            var ran = new BlockingCollection<string>();

            dispatcher.BeginInvoke(() => ran.Add("1 " + Thread.CurrentThread.Name));
            // This action throws, yet the next one must still run, after the first and on the same
            // named thread.
            dispatcher.BeginInvoke(() => throw new InvalidOperationException());
            dispatcher.BeginInvoke(() => ran.Add("2 " + Thread.CurrentThread.Name));

            Assert.True(ran.TryTake(out var first, Bound));
            Assert.True(ran.TryTake(out var second, Bound));
            Assert.Equal("1 TestDispatcher", first);
            Assert.Equal("2 TestDispatcher", second);
        }

        [Fact]
        public void Watchdog_ReportsEachChangeOnce_RecoversAfterAFailedStart_AndChecksNoMoreAfterStop()
        {
            using var stack = new DisposeStack();
            var dispatcher = new Dispatcher(stack, "TestDispatcher", "Test");
            var healthy = true;
            var checks = 0;
            // The check returns the flag with the reason "down", and Failed carries that reason.
            // It runs every 20 ms and counts its runs, so the test can tell whether checks go on
            // after Stop.
            var watchdog = new Watchdog(stack, "Test", "Test",
                                        last =>
                                        {
                                            Interlocked.Increment(ref checks);
                                            return (Volatile.Read(ref healthy), "down");
                                        },
                                        TimeSpan.FromMilliseconds(20), dispatcher);
            var reports = new BlockingCollection<string>();
            watchdog.Notifications.Failed.Associate(stack, reason => reports.Add("Failed: " + reason));
            watchdog.Notifications.Recovered.Associate(stack, () => reports.Add("Recovered"));
            // Takes one report within Bound, then requires that no second report follows within
            // 200 ms, which is ten check intervals, so a lasting state is reported only once.
            void Expect(string report)
            {
                Assert.True(reports.TryTake(out var taken, Bound));
                Assert.Equal(report, taken);
                Assert.False(reports.TryTake(out _, TimeSpan.FromMilliseconds(200)));
            }

            watchdog.Start(false);
            Volatile.Write(ref healthy, false);
            Expect("Failed: down");
            Volatile.Write(ref healthy, true);
            Expect("Recovered");

            watchdog.Stop();
            var checksAtStop = Volatile.Read(ref checks);
            Thread.Sleep(200);
            Assert.Equal(checksAtStop, Volatile.Read(ref checks));

            // The flag is healthy, yet Start(true) must give one Recovered, so with true the
            // watchdog begins in the failed state.
            watchdog.Start(true);
            Expect("Recovered");
        }
    }
}
