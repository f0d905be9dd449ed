/*
 * Exposes a remote plugin through local acquisition, diagnostics and integrated-image interfaces.
 * Connect builds three proxies against one ServerModel for the host, routes the acquisition
 * proxy's notifications into this class's events, connects each proxy and pings all three. A
 * watchdog, given CheckConnection as its check and a 15-second interval, turns its Failed and
 * Recovered notifications into IsConnected changes and the Disconnected and Reconnected events.
 * All forwarding members use the current proxies, so they need a prior Connect; Disconnect stops
 * the watchdog and nulls every proxy. Discover is static and independent of any connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenlaVan.Interfaces.MultiPC;
using RenlaVan.Interfaces.RemoteGMSPlugin;
using RenlaVan.Interfaces.WCF;
using RenlaVan.Interfaces.Watchdog;
using RenlaVan.Utilities.Dispatchers;
using RenlaVan.Utilities.Dispose;
using RenlaVan.Utilities.MultiPC;
using RenlaVan.Utilities.Notifications;
using RenlaVan.Utilities.Watchdog;
using BraroTec.DigitalMicrograph.Plugin;

namespace RenlaVan.Proxies
{
    #region Facade

    public sealed partial class RemoteGMSPlugin : DisposableObjectBase,
                                                  IRemoteGMSPlugin,
                                                  IAcquisition,
                                                  IAcquisitionEvents_Event,
                                                  IDiagnostics,
                                                  IIntegratedImage
    {
        #region Public members

        /// <summary>
        /// Derived from the constant below: 15 gives a 15-second TimeSpan, which is handed to the
        /// watchdog.
        /// </summary>
        public TimeSpan WatchdogInterval { get; } = TimeSpan.FromSeconds(WatchdogIntervalInSeconds);

        #endregion

        #region Private members

        private const int WatchdogIntervalInSeconds = 15;

        /// <summary>
        /// One dispatcher is shared by the acquisition proxy, which is created in Connect, and the
        /// watchdog.
        /// </summary>
        private Dispatcher DispatcherForNotifications { get; }
        /// <summary>
        /// Holds only the acquisition notification subscriptions made in Connect, and Disconnect
        /// empties it each time. Keeping it separate lets those subscriptions be dropped without
        /// touching what is registered directly on DisposeStack.
        /// </summary>
        private DisposeStack DisposeStackForNotifications { get; }

        /// <summary>
        /// Null before the first Connect and after every Disconnect; each Connect replaces all
        /// three with new instances.
        /// </summary>
        private RemoteAcquisitionProxy RemoteAcquisitionProxy { get; set; }
        private RemoteDiagnosticsProxy RemoteDiagnosticsProxy { get; set; }
        private RemoteIntegratedImageProxy RemoteIntegratedImageProxy { get; set; }

        /// <summary>
        /// Interface-typed views of the proxies. The diagnostics proxy implements its interface
        /// explicitly, so its members are reachable only through such a view.
        /// </summary>
        private IRemoteAcquisition RemoteAcquisition => RemoteAcquisitionProxy;
        private IRemoteDiagnostics RemoteDiagnostics => RemoteDiagnosticsProxy;
        private IRemoteIntegratedImage RemoteIntegratedImage => RemoteIntegratedImageProxy;

        private IWatchdog Watchdog { get; }

        #endregion

        #region Constructor

        public RemoteGMSPlugin()
        {
            DisposeStackForNotifications = DisposeStack.Push(new DisposeStack());
            DispatcherForNotifications   = new Dispatcher(DisposeStack, "RemoteAcquisitionNotificationsDispatcher", "Dispatcher for Remote Acquisition Notifications");

            // The check ignores the previous bark result and returns CheckConnection's tuple. The
            // watchdog runs only between Connect's Start and Disconnect's Stop, which is the span
            // in which all three proxies exist for CheckConnection to ping.
            Watchdog = new Watchdog(DisposeStack,
                                    nameof(RemoteGMSPlugin),
                                    nameof(RemoteGMSPlugin),
                                    lastBarkResult =>
                                    {
                                        return CheckConnection();
                                    },
                                    WatchdogInterval, DispatcherForNotifications);

            // Registered on DisposeStack rather than the notifications stack, so these handlers
            // survive repeated Disconnect and Connect cycles.
            Watchdog.Notifications.Failed.Associate(DisposeStack, OnDisconnected);
            Watchdog.Notifications.Recovered.Associate(DisposeStack, OnReconnected);
        }

        #endregion

        #region Connection

        public event Action<string> Disconnected;
        public event Action Reconnected;

        public IServerModel ServerModel { get; private set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// A null port falls back to the WCFURI default for that service; for example,
        /// Connect("host", 9000) uses 9000 for acquisition and the defaults for diagnostics and
        /// integrated image. Returns the result of the initial ping check.
        /// </summary>
        public bool Connect(string hostName,
                            int? acquisitionPortNumber = null,
                            int? diagnosticsPortNumber = null,
                            int? integratedImagePortNumber = null)
        {
            // Tears down any earlier proxies and subscriptions first, so calling Connect again
            // never leaves two sets alive.
            Disconnect();

            ServerModel = new ServerModel(true, hostName);

            RemoteAcquisitionProxy = new RemoteAcquisitionProxy(DisposeStack, DispatcherForNotifications, ServerModel, acquisitionPortNumber ?? WCFURI.RemoteAcquisitionPortNumber, true, true);
            // Subscribed on DisposeStackForNotifications so that Disconnect's DisposeAll removes
            // them before the proxy itself is disposed.
            RemoteAcquisitionProxy.Notifications.ExposureFinished.Associate(DisposeStackForNotifications, OnExposureFinished);
            RemoteAcquisitionProxy.Notifications.AcquisitionFinished.Associate(DisposeStackForNotifications, OnAcquisitionFinished);
            RemoteAcquisitionProxy.Notifications.StorageFinished.Associate(DisposeStackForNotifications, OnStorageFinished);
            RemoteAcquisitionProxy.Notifications.ShuttingDown.Associate(DisposeStackForNotifications, OnShuttingDown);

            // The two trailing true arguments are recoverRemoteCall and
            // rethrowExceptionOnRemoteCall.
            RemoteDiagnosticsProxy = new RemoteDiagnosticsProxy(DisposeStack, ServerModel, diagnosticsPortNumber ?? WCFURI.RemoteDiagnosticsPortNumber, true, true);
            RemoteIntegratedImageProxy = new RemoteIntegratedImageProxy(DisposeStack, ServerModel, integratedImagePortNumber ?? WCFURI.RemoteIntegratedImagePortNumber, true, true);

            RemoteAcquisitionProxy.ProxyItf.Connect();
            RemoteDiagnosticsProxy.ProxyItf.Connect();
            RemoteIntegratedImageProxy.ProxyItf.Connect();

            // Only success is used here; the failure reason is dropped.
            var (success, reason) = CheckConnection();

            IsConnected = success;

            // The watchdog is started whether or not the ping succeeded, and its argument is true
            // exactly when this first check failed.
            Watchdog.Start(!IsConnected);

            return IsConnected;
        }

        public void Disconnect()
        {
            // The watchdog is stopped before any proxy is torn down, because its check
            // dereferences all three proxies.
            Watchdog.Stop();

            IsConnected = false;

            // Subscriptions are removed before the acquisition proxy is disposed, so its
            // notifications no longer reach this class's events.
            DisposeStackForNotifications.DisposeStackItf.DisposeAll();

            // The null checks let Disconnect run before the first Connect or twice in a row.
            // Teardown runs in the reverse order of creation: integrated image, then diagnostics,
            // then acquisition.
            if (RemoteIntegratedImageProxy is not null)
            {
                RemoteIntegratedImageProxy.ProxyItf.Disconnect();
                DisposeStack.DisposeItem(RemoteIntegratedImageProxy);
                RemoteIntegratedImageProxy = null;
            }

            if (RemoteDiagnosticsProxy is not null)
            {
                RemoteDiagnosticsProxy.ProxyItf.Disconnect();
                DisposeStack.DisposeItem(RemoteDiagnosticsProxy);
                RemoteDiagnosticsProxy = null;
            }

            if (RemoteAcquisitionProxy is not null)
            {
                RemoteAcquisitionProxy.ProxyItf.Disconnect();
                DisposeStack.DisposeItem(RemoteAcquisitionProxy);
                RemoteAcquisitionProxy = null;
            }
        }


        /// <summary>
        /// Pings acquisition, then diagnostics, then integrated image, and stops at the first
        /// failure. For example, if the diagnostics ping returns false, the image proxy is not
        /// pinged and the result is (false, "Can not Ping RemoteDiagnosticsProxy"). On success the
        /// reason is empty.
        /// </summary>
        private (bool success,string reason) CheckConnection()
        {
            if (RemoteAcquisitionProxy.ProxyItf.Ping() == false)
            {
                return (false, $"Can not Ping {nameof(RemoteAcquisitionProxy)}");
            }

            if (RemoteDiagnosticsProxy.ProxyItf.Ping() == false)
            {
                return (false, $"Can not Ping {nameof(RemoteDiagnosticsProxy)}");
            }

            if (RemoteIntegratedImageProxy.ProxyItf.Ping() == false)
            {
                return (false, $"Can not Ping {nameof(RemoteIntegratedImageProxy)}");
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Runs on the watchdog's Failed notification. The flag is cleared before the event is
        /// raised, so handlers already see IsConnected as false.
        /// </summary>
        private void OnDisconnected(string failureReason)
        {
            IsConnected = false;
            Disconnected?.Invoke(failureReason);
        }

        /// <summary>
        /// Runs on the watchdog's Recovered notification and sets the flag before raising
        /// Reconnected.
        /// </summary>
        private void OnReconnected()
        {
            IsConnected = true;
            Reconnected?.Invoke();
        }

        /// <summary>
        /// Runs three UDP discovery searches one after another, one per service contract, and
        /// flattens the endpoints into (service, host, port) tuples. For example, two acquisition
        /// endpoints and one diagnostics endpoint yield three entries. The host is DnsSafeHost, so
        /// it may be a name or an address.
        /// </summary>
        public static (string service, string ip, int port)[] Discover()
        {
            var result = new List<(string service, string ip, int port)>();
            using (var discoveryClient = new System.ServiceModel.Discovery.DiscoveryClient(new System.ServiceModel.Discovery.UdpDiscoveryEndpoint()))
            {
                result.AddRange(
                    discoveryClient.Find(new System.ServiceModel.Discovery.FindCriteria(typeof(IRemoteAcquisitionWCF))).Endpoints
                        .Select(x => (ServiceName : nameof(IRemoteAcquisitionWCF), ip : x.Address.Uri.DnsSafeHost, port : x.Address.Uri.Port)));
                result.AddRange(
                    discoveryClient.Find(new System.ServiceModel.Discovery.FindCriteria(typeof(IRemoteDiagnosticsWCF))).Endpoints
                        .Select(x => (ServiceName : nameof(IRemoteDiagnosticsWCF), ip : x.Address.Uri.DnsSafeHost, port : x.Address.Uri.Port)));
                result.AddRange(
                    discoveryClient.Find(new System.ServiceModel.Discovery.FindCriteria(typeof(IRemoteIntegratedImageWCF))).Endpoints
                        .Select(x => (ServiceName : nameof(IRemoteIntegratedImageWCF), ip : x.Address.Uri.DnsSafeHost, port : x.Address.Uri.Port)));
            }

            return result.ToArray();
        }

        #endregion

        #region IRemoteAcquisition

        /// <summary>
        /// Every member below forwards one call to the current acquisition proxy. They need a live
        /// Connect, because between Disconnect and Connect the proxy field is null.
        /// </summary>
        public void Initialize() { RemoteAcquisition.Initialize(); }

        public string GetCameraName(int index) => RemoteAcquisition.GetCameraName(index);
        public string GetCameraLocation(int index) => RemoteAcquisition.GetCameraLocation(index);
        public double GetCameraPixelSizeX(int index) => RemoteAcquisition.GetCameraPixelSizeX(index);
        public double GetCameraPixelSizeY(int index) => RemoteAcquisition.GetCameraPixelSizeY(index);
        public void SelectCamera(int index) { RemoteAcquisition.SelectCamera(index); }
        public bool IsCameraRetractable(int index) => RemoteAcquisition.IsCameraRetractable(index);
        public bool IsCameraInserted(int index) => RemoteAcquisition.IsCameraInserted(index);
        public void InsertCamera(int index) { RemoteAcquisition.InsertCamera(index); }
        public void RetractCamera(int index) { RemoteAcquisition.RetractCamera(index); }

        public bool ValidateStoragePath() => RemoteAcquisition.ValidateStoragePath();
        public int GetAvailableMegabytesOnStorageLocation() => RemoteAcquisition.GetAvailableMegabytesOnStorageLocation();

        public bool Revise() => RemoteAcquisition.Revise();
        public void Acquire() { RemoteAcquisition.Acquire(); }
        public void AcquireWithFractions() { RemoteAcquisition.AcquireWithFractions(); }

        #endregion

        #region IAcquisition

        /// <summary>
        /// Each property read or write is a remote call at that moment; no values are held locally.
        /// </summary>
        public int CameraCount => RemoteAcquisition.CameraCount;
        public int SelectedCamera => RemoteAcquisition.SelectedCamera;
        public double ExposureTime
        {
            get => RemoteAcquisition.ExposureTime;
            set => RemoteAcquisition.ExposureTime = value;
        }

        public int BinningX
        {
            get => RemoteAcquisition.BinningX;
            set => RemoteAcquisition.BinningX = value;
        }

        public int BinningY
        {
            get => RemoteAcquisition.BinningY;
            set => RemoteAcquisition.BinningY = value;
        }

        public void SetReadoutArea(int top, int left, int bottom, int right)
        {
            RemoteAcquisition.SetReadoutArea(top, left, bottom, right);
        }

        public void ResetReadoutArea() { RemoteAcquisition.ResetReadoutArea(); }

        public AcquisitionProcessingOption ProcessingOption
        {
            get => RemoteAcquisition.ProcessingOption;
            set => RemoteAcquisition.ProcessingOption = value;
        }

        public bool UsePackedData
        {
            get => RemoteAcquisition.UsePackedData;
            set => RemoteAcquisition.UsePackedData = value;
        }

        public double FractionExposureTime
        {
            get => RemoteAcquisition.FractionExposureTime;
            set => RemoteAcquisition.FractionExposureTime = value;
        }

        public AcquisitionReadMode ReadMode
        {
            get => RemoteAcquisition.ReadMode;
            set => RemoteAcquisition.ReadMode = value;
        }

        public TransposeSetting TransposeSetting
        {
            get => RemoteAcquisition.TransposeSetting;
            set => RemoteAcquisition.TransposeSetting = value;
        }

        public string StoragePath
        {
            get => RemoteAcquisition.StoragePath;
            set => RemoteAcquisition.StoragePath = value;
        }

        public string StorageFilename
        {
            get => RemoteAcquisition.StorageFilename;
            set => RemoteAcquisition.StorageFilename = value;
        }

        public FractionsFileFormat StorageFileFormat
        {
            get => RemoteAcquisition.StorageFileFormat;
            set => RemoteAcquisition.StorageFileFormat = value;
        }

        public bool StoreDarkReferenceImage
        {
            get => RemoteAcquisition.StoreDarkReferenceImage;
            set => RemoteAcquisition.StoreDarkReferenceImage = value;
        }

        public bool StoreGainReferenceImage
        {
            get => RemoteAcquisition.StoreGainReferenceImage;
            set => RemoteAcquisition.StoreGainReferenceImage = value;
        }

        public int AcquisitionResultWidth => RemoteAcquisition.AcquisitionResultWidth;
        public int AcquisitionResultHeight => RemoteAcquisition.AcquisitionResultHeight;
        public PixelFormat AcquisitionResultPixelFormat => RemoteAcquisition.AcquisitionResultPixelFormat;
        public int AcquisitionResultNumberOfFractions => RemoteAcquisition.AcquisitionResultNumberOfFractions;
        public double AcquisitionResultDoseRate => RemoteAcquisition.AcquisitionResultDoseRate;

        #endregion

        #region IAcquisitionEvents_Event

        /// <summary>
        /// Raised only through the handlers below, which Connect subscribes to the acquisition
        /// proxy's notifications. After Disconnect these events stop firing until the next Connect.
        /// </summary>
        public event IAcquisitionEvents_EventExposureFinishedEventHandler EventExposureFinished;
        public event IAcquisitionEvents_EventAcquisitionFinishedEventHandler EventAcquisitionFinished;
        public event IAcquisitionEvents_EventStorageFinishedEventHandler EventStorageFinished;
        public event IAcquisitionEvents_EventShuttingDownEventHandler EventShuttingDown;

        /// <summary>
        /// The null-conditional invoke skips raising when nobody has subscribed, and the int value
        /// passes through unchanged.
        /// </summary>
        private void OnExposureFinished(int value) { EventExposureFinished?.Invoke(value); }
        private void OnAcquisitionFinished(int value) { EventAcquisitionFinished?.Invoke(value); }
        private void OnStorageFinished(int value) { EventStorageFinished?.Invoke(value); }
        private void OnShuttingDown(int value) { EventShuttingDown?.Invoke(value); }

        #endregion

        #region IDiagnostics

        /// <summary>
        /// Forwards to the current diagnostics proxy, which likewise requires a prior Connect.
        /// </summary>
        public void PrintDebug(string message) { RemoteDiagnostics.PrintDebug(message); }
        public void PrintResult(string message) { RemoteDiagnostics.PrintResult(message); }
        public int PluginVersion => RemoteDiagnostics.PluginVersion;
        public string DigitalMicrographVersion => RemoteDiagnostics.DigitalMicrographVersion;

        public bool ShowAcquiredImagesInDigitalMicrograph
        {
            get => RemoteDiagnostics.ShowAcquiredImagesInDigitalMicrograph;
            set => RemoteDiagnostics.ShowAcquiredImagesInDigitalMicrograph = value;
        }

        #endregion

        #region IIntegratedImage

        /// <summary>
        /// Returns the byte array from the integrated-image proxy without any local processing.
        /// </summary>
        public byte[] GetIntegratedImage() => RemoteIntegratedImage.GetIntegratedImage();

        #endregion
    }

    #endregion
}
