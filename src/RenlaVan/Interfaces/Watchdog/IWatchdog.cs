using RenlaVan.Interfaces.Notifications;

namespace RenlaVan.Interfaces.Watchdog
{
    public interface IWatchdog
    {
        IWatchdogNotifications Notifications { get; }

        /// <summary>
        /// Starts the periodic checks; with failed set, a first good check reports recovery.
        /// </summary>
        void Start(bool failed);

        /// <summary>
        /// Safe before any Start; once it returns no check runs.
        /// </summary>
        void Stop();
    }

    public interface IWatchdogNotifications
    {
        /// <summary>
        /// Raised with the reason when a check fails after a good one.
        /// </summary>
        INotification<string> Failed { get; }

        /// <summary>
        /// Raised when a check succeeds after a failed one.
        /// </summary>
        INotification Recovered { get; }
    }
}
