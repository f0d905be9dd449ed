using System;
using RenlaVan.Interfaces.Dispatchers;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Utilities.Notifications;

namespace RenlaVan.Utilities.WCF
{
    /// <summary>
    /// Raises the callbacks it receives on the dispatcher, so the WCF callback thread returns at
    /// once; once disposed it raises nothing.
    /// </summary>
    public abstract class CallbacksSinkBase : IDisposable
    {
        private readonly IDispatcher Dispatcher;
        private volatile bool Disposed;

        protected CallbacksSinkBase(IDisposeStack disposeStack, IDispatcher dispatcher)
        {
            Dispatcher = dispatcher;
            disposeStack.Push(this);
        }

        protected void Raise<T>(Notification<T> notification, T value)
        {
            if (!Disposed)
            {
                Dispatcher.BeginInvoke(() => notification.Raise(value));
            }
        }

        public void Dispose() { Disposed = true; }
    }
}
