/*
 * Notification<T> keeps a list of handlers under a lock. Associate adds a handler and pushes a
 * Subscription whose disposal removes it. Raise takes a copy of the list before calling the
 * handlers. The non-generic Notification wraps a Notification<bool> and discards the value.
 */
using System;
using System.Collections.Generic;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.Notifications;

namespace RenlaVan.Utilities.Notifications
{
    /// <summary>
    /// Raise calls the handlers associated at that moment, on the raising thread.
    /// </summary>
    public sealed class Notification<T> : INotification<T>
    {
        private readonly List<Action<T>> Handlers = new List<Action<T>>();

        public string Name { get; }

        private Notification(string name) { Name = name; }

        /// <summary>
        /// The constructor is private, so an explicit cast from a string is the only way to create
        /// one, as in (Notification&lt;string&gt;)"Failed".
        /// </summary>
        public static explicit operator Notification<T>(string name) => new Notification<T>(name);

        public void Associate(IDisposeStack disposeStack, Action<T> handler)
        {
            lock (Handlers)
            {
                Handlers.Add(handler);
            }

            disposeStack.Push(new Subscription(() =>
            {
                lock (Handlers)
                {
                    // List.Remove drops the first equal delegate, so a handler associated twice
                    // needs both of its subscriptions disposed.
                    Handlers.Remove(handler);
                }
            }));
        }

        public void Raise(T value)
        {
            Action<T>[] handlers;
            lock (Handlers)
            {
                // Because Raise works on a snapshot, a handler removed during a raise still
                // receives that value, and one added during it does not.
                handlers = Handlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                // An exception from a handler skips the handlers after it and propagates to the
                // caller of Raise.
                handler(value);
            }
        }

        private sealed class Subscription : IDisposable
        {
            private readonly Action Remove;

            public Subscription(Action remove) { Remove = remove; }

            public void Dispose() { Remove(); }
        }
    }

    public sealed class Notification : INotification
    {
        private readonly Notification<bool> Inner;

        private Notification(string name) { Inner = (Notification<bool>)name; }

        public static explicit operator Notification(string name) => new Notification(name);

        public void Associate(IDisposeStack disposeStack, Action handler)
        {
            Inner.Associate(disposeStack, _ => handler());
        }

        public void Raise() { Inner.Raise(true); }
    }
}
