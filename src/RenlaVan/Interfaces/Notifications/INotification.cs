using System;
using RenlaVan.Interfaces.Dispose;

namespace RenlaVan.Interfaces.Notifications
{
    /// <summary>
    /// The subscription is pushed on the given stack; disposing it removes the handler.
    /// </summary>
    public interface INotification<T>
    {
        void Associate(IDisposeStack disposeStack, Action<T> handler);
    }

    public interface INotification
    {
        void Associate(IDisposeStack disposeStack, Action handler);
    }
}
