/*
 * Exposes a remote service's camera selection, exposure, binning, readout, storage and
 * acquisition-result members as an IRemoteAcquisition. Every member except Notifications is a
 * DoRemoteCall lambda that reads, writes or invokes the same-named member on the channel. The base
 * proxy class is configured by the RawURI and StreamingMode overrides, the constructor flags and
 * PortNumber. A RemoteAcquisitionCallbacksSink built in the constructor is handed to that base,
 * and Notifications returns what the base exposes without a remote call.
 */
using System.ServiceModel;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.Dispatchers;
using RenlaVan.Interfaces.MultiPC;
using RenlaVan.Interfaces.RemoteGMSPlugin;
using RenlaVan.Interfaces.WCF;
using RenlaVan.Utilities.WCF;
using BraroTec.DigitalMicrograph.Plugin;


namespace RenlaVan.Proxies
{
    /// <summary>
    /// All members are explicit interface implementations, so callers reach them only through an
    /// IRemoteAcquisition reference, never through a variable typed as RemoteAcquisitionProxy.
    /// </summary>
    public sealed class RemoteAcquisitionProxy
        : ProxyWithNotifications<IRemoteAcquisitionWCF, IRemoteAcquisitionCallbacks, IRemoteAcquisitionNotifications,
        RemoteAcquisitionCallbacksSink>,
            IRemoteAcquisition
    {
        /// <summary>
        /// Overrides the base's address with the shared RemoteAcquisition constant from WCFURI; the
        /// port is supplied separately through PortNumber in the constructor.
        /// </summary>
        protected override string RawURI => WCFURI.RemoteAcquisitionURI;

        /// <summary>
        /// Reports non-streaming mode to the base class; every member here exchanges only scalar,
        /// enum or string values.
        /// </summary>
        protected override bool StreamingMode => false;

        /// <summary>
        /// The base and the new callbacks sink receive the same dispose stack and dispatcher
        /// instances. recoverRemoteCall and rethrowExceptionOnRemoteCall are only forwarded to the
        /// base and are not read anywhere in this class.
        /// </summary>
        public RemoteAcquisitionProxy(IDisposeStack disposeStack, IDispatcher dispatcherForNotifications,
            IServerModel serverModel, int portNumber, bool recoverRemoteCall, bool rethrowExceptionOnRemoteCall)
            : base(disposeStack, dispatcherForNotifications, serverModel, recoverRemoteCall, rethrowExceptionOnRemoteCall,
                  new RemoteAcquisitionCallbacksSink(disposeStack, dispatcherForNotifications))
        {
            // Runs only after the base constructor has completed, so PortNumber still holds its
            // earlier value while that constructor executes.
            this.PortNumber = portNumber;
        }

        void IRemoteAcquisition.Initialize()
        {
            // The channel is an IRemoteAcquisition, so every member of this proxy forwards to
            // the same-named member on the service contract; the server performs the work and this
            // class only relays arguments and results.
            this.DoRemoteCall(channel => channel.Initialize()
            );
        }

        int IRemoteAcquisition.CameraCount => this.DoRemoteCall(channel => channel.CameraCount);

        /// <summary>
        /// The index is captured by the lambda and sent unchanged. No range check against
        /// CameraCount happens on this side, so an out-of-range index reaches the channel as given.
        /// </summary>
        string IRemoteAcquisition.GetCameraName(int index) => this.DoRemoteCall(channel => channel.GetCameraName(index));

        string IRemoteAcquisition.GetCameraLocation(int index) => this.DoRemoteCall(
             channel => channel.GetCameraLocation(index));

        double IRemoteAcquisition.GetCameraPixelSizeX(int index) => this.DoRemoteCall(channel => channel.GetCameraPixelSizeX(index));

        double IRemoteAcquisition.GetCameraPixelSizeY(int index) => this.DoRemoteCall(channel => channel.GetCameraPixelSizeY(index));

        /// <summary>
        /// Selecting a camera returns nothing. Observing the current selection takes a separate
        /// read of SelectedCamera, which is its own remote call.
        /// </summary>
        void IRemoteAcquisition.SelectCamera(int index) => this.DoRemoteCall(channel => channel.SelectCamera(index)
            );

        int IRemoteAcquisition.SelectedCamera =>
            this.DoRemoteCall(channel => channel.SelectedCamera);

        bool IRemoteAcquisition.IsCameraRetractable(int index) => this.DoRemoteCall(channel => channel.IsCameraRetractable(index));

        bool IRemoteAcquisition.IsCameraInserted(int index) => this.DoRemoteCall(channel => channel.IsCameraInserted(index));

        void IRemoteAcquisition.InsertCamera(int index) => this.DoRemoteCall(channel => channel.InsertCamera(index)
            );

        void IRemoteAcquisition.RetractCamera(int index) => this.DoRemoteCall(channel => channel.RetractCamera(index)
            );

        /// <summary>
        /// Getter and setter are separate remote calls. A read-modify-write such as doubling the
        /// exposure therefore costs two round trips, and the server's value may change between
        /// them.
        /// </summary>
        double IRemoteAcquisition.ExposureTime
        {
            get => this.DoRemoteCall(channel => channel.ExposureTime);
            // value is captured by the closure, and the assignment is made on the channel inside
            // DoRemoteCall, not on this object.
            set => this.DoRemoteCall(channel => channel.ExposureTime = value);
        }

        int IRemoteAcquisition.BinningX
        {
            get => this.DoRemoteCall(channel => channel.BinningX);
            set => this.DoRemoteCall(channel => channel.BinningX = value);
        }

        /// <summary>
        /// BinningX and BinningY are written independently. Moving from 1×1 to 2×2 takes two calls,
        /// and after the first one the server holds X=2, Y=1 until the second arrives.
        /// </summary>
        int IRemoteAcquisition.BinningY
        {
            get => this.DoRemoteCall(channel => channel.BinningY);
            set => this.DoRemoteCall(channel => channel.BinningY = value);
        }

        /// <summary>
        /// The four edges are forwarded in top, left, bottom, right order exactly as received;
        /// reordering the arguments here would change the area the server gets.
        /// </summary>
        void IRemoteAcquisition.SetReadoutArea(int top, int left, int bottom, int right) => this.DoRemoteCall(
            channel => channel.SetReadoutArea(top, left, bottom, right)
            );

        void IRemoteAcquisition.ResetReadoutArea() =>
            this.DoRemoteCall(channel => channel.ResetReadoutArea());

        AcquisitionProcessingOption IRemoteAcquisition.ProcessingOption
        {
            get => this.DoRemoteCall(channel => channel.ProcessingOption);
            set => this.DoRemoteCall(channel => channel.ProcessingOption = value);
        }

        bool IRemoteAcquisition.UsePackedData
        {
            get => this.DoRemoteCall(channel => channel.UsePackedData);
            set => this.DoRemoteCall(channel => channel.UsePackedData = value);
        }

        double IRemoteAcquisition.FractionExposureTime
        {
            get => this.DoRemoteCall(channel => channel.FractionExposureTime);
            set => this.DoRemoteCall(
                channel => channel.FractionExposureTime = value
            );
        }

        AcquisitionReadMode IRemoteAcquisition.ReadMode
        {
            get => this.DoRemoteCall(channel => channel.ReadMode);
            set => this.DoRemoteCall(
                channel => channel.ReadMode = value
            );
        }

        TransposeSetting IRemoteAcquisition.TransposeSetting
        {
            get => this.DoRemoteCall(channel => channel.TransposeSetting);
            set => this.DoRemoteCall(
                channel => channel.TransposeSetting = value
            );
        }

        string IRemoteAcquisition.StoragePath
        {
            get => this.DoRemoteCall(channel => channel.StoragePath);
            set => this.DoRemoteCall(
                channel => channel.StoragePath = value
            );
        }

        string IRemoteAcquisition.StorageFilename
        {
            get => this.DoRemoteCall(channel => channel.StorageFilename);
            set => this.DoRemoteCall(
                channel => channel.StorageFilename = value
            );
        }

        FractionsFileFormat IRemoteAcquisition.StorageFileFormat
        {
            get => this.DoRemoteCall(channel => channel.StorageFileFormat);
            set => this.DoRemoteCall(
                channel => channel.StorageFileFormat = value
            );
        }

        bool IRemoteAcquisition.StoreDarkReferenceImage
        {
            get => this.DoRemoteCall(channel => channel.StoreDarkReferenceImage);
            set => this.DoRemoteCall(
                channel => channel.StoreDarkReferenceImage = value
            );
        }

        bool IRemoteAcquisition.StoreGainReferenceImage
        {
            get => this.DoRemoteCall(channel => channel.StoreGainReferenceImage);
            set => this.DoRemoteCall(
                channel => channel.StoreGainReferenceImage = value
            );
        }

        bool IRemoteAcquisition.ValidateStoragePath() => this.DoRemoteCall(channel => channel.ValidateStoragePath()
            );

        int IRemoteAcquisition.GetAvailableMegabytesOnStorageLocation() =>
            this.DoRemoteCall(channel => channel.GetAvailableMegabytesOnStorageLocation());

        bool IRemoteAcquisition.Revise() => this.DoRemoteCall(channel => channel.Revise()
            );

        void IRemoteAcquisition.Acquire() => this.DoRemoteCall(channel => channel.Acquire()
            );

        void IRemoteAcquisition.AcquireWithFractions() => this.DoRemoteCall(
            channel => channel.AcquireWithFractions()
            );

        /// <summary>
        /// Width, height, pixel format, fraction count and dose rate are each fetched by a separate
        /// call. Reading all five takes five round trips, and each value reflects the server state
        /// at the moment of its own call.
        /// </summary>
        int IRemoteAcquisition.AcquisitionResultWidth =>
            this.DoRemoteCall(channel => channel.AcquisitionResultWidth);

        int IRemoteAcquisition.AcquisitionResultHeight =>
            this.DoRemoteCall(channel => channel.AcquisitionResultHeight);

        PixelFormat IRemoteAcquisition.AcquisitionResultPixelFormat =>
            this.DoRemoteCall(channel => channel.AcquisitionResultPixelFormat);

        int IRemoteAcquisition.AcquisitionResultNumberOfFractions =>
            this.DoRemoteCall(channel => channel.AcquisitionResultNumberOfFractions);

        double IRemoteAcquisition.AcquisitionResultDoseRate =>
            this.DoRemoteCall(channel => channel.AcquisitionResultDoseRate);

        /// <summary>
        /// Unlike every other member, this makes no remote call; it returns the base class's
        /// Notifications member directly.
        /// </summary>
        IRemoteAcquisitionNotifications IRemoteAcquisition.Notifications => base.Notifications;
    }
}
