/*
 * Receives the four acquisition callbacks from the remote service and re-raises each one as a
 * typed notification that local code can subscribe to through IRemoteAcquisitionNotifications.
 * Each callback method passes its int argument to Raise with the matching Notification<int>. The
 * notifications interface hands out those same objects, so a callback and its subscribers always
 * meet on one shared instance per event. The dispose stack and the notification dispatcher go
 * unchanged to CallbacksSinkBase.
 */
using System.ServiceModel;
using RenlaVan.Interfaces.Dispatchers;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.Notifications;
using RenlaVan.Interfaces.RemoteGMSPlugin;
using RenlaVan.Utilities.Notifications;
using RenlaVan.Utilities.WCF;

namespace RenlaVan.Proxies
{
    #region Callbacks sink

    /// <summary>
    /// WCF does not marshal these callbacks onto the caller's synchronization context. Reentrant
    /// concurrency lets a callback arrive while this instance's client is itself in the middle of
    /// an outgoing call.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public sealed class RemoteAcquisitionCallbacksSink : CallbacksSinkBase,
                                                         IRemoteAcquisitionCallbacks,
                                                         IRemoteAcquisitionNotifications
    {
        #region Private members

        /// <summary>
        /// Get-only properties initialised once per sink, so Raise and the explicit notification
        /// getters below always refer to the same object; each is built by an explicit cast from
        /// its own name.
        /// </summary>
        private Notification<int> ExposureFinished { get; } = (Notification<int>)nameof(ExposureFinished);
        private Notification<int> AcquisitionFinished { get; } = (Notification<int>)nameof(AcquisitionFinished);
        private Notification<int> StorageFinished { get; } = (Notification<int>)nameof(StorageFinished);
        private Notification<int> ShuttingDown { get; } = (Notification<int>)nameof(ShuttingDown);

        #endregion

        #region Constructor
        public RemoteAcquisitionCallbacksSink(IDisposeStack disposeStack, IDispatcher dispatcherForNotifications) : base(
            disposeStack, dispatcherForNotifications)
        {
        }

        #endregion

        #region IRemoteAcquisitionCallbacks

        /// <summary>
        /// Explicit interface implementations: these methods are reachable only through
        /// IRemoteAcquisitionCallbacks, and each forwards its int unchanged to the matching
        /// notification.
        /// </summary>
        void IRemoteAcquisitionCallbacks.ExposureFinished(int value) { Raise(ExposureFinished, value); }
        void IRemoteAcquisitionCallbacks.AcquisitionFinished(int value) { Raise(AcquisitionFinished, value); }
        void IRemoteAcquisitionCallbacks.StorageFinished(int value) { Raise(StorageFinished, value); }
        void IRemoteAcquisitionCallbacks.ShuttingDown(int value) { Raise(ShuttingDown, value); }

        #endregion

        #region IRemoteAcquisitionNotifications

        INotification<int> IRemoteAcquisitionNotifications.ExposureFinished => ExposureFinished;
        INotification<int> IRemoteAcquisitionNotifications.AcquisitionFinished => AcquisitionFinished;
        INotification<int> IRemoteAcquisitionNotifications.StorageFinished => StorageFinished;
        INotification<int> IRemoteAcquisitionNotifications.ShuttingDown => ShuttingDown;

        #endregion
    }

    #endregion
}
