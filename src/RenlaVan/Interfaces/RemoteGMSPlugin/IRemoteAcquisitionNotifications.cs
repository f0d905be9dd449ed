/*
 * Lets callers subscribe to each acquisition callback separately; each notification carries the
 * callback's int argument.
 */
using RenlaVan.Interfaces.Notifications;

namespace RenlaVan.Interfaces.RemoteGMSPlugin
{
    public interface IRemoteAcquisitionNotifications
    {
        INotification<int> ExposureFinished { get; }
        INotification<int> AcquisitionFinished { get; }
        INotification<int> StorageFinished { get; }
        INotification<int> ShuttingDown { get; }
    }
}
