/*
 * WCF contract for the remote acquisition service. It covers camera selection and properties,
 * exposure, binning and readout settings, movie and fraction storage settings, the acquire calls,
 * and read-only result properties. Every property accessor carries its own OperationContract, so a
 * property's getter and setter are two separate service operations. Notifications has no
 * attribute, so it is not part of the service; it lives on the client. IRemoteAcquisitionWCF
 * builds on this contract and adds the callback contract.
 */
using System.ServiceModel;
using BraroTec.DigitalMicrograph.Plugin;

namespace RenlaVan.Interfaces.RemoteGMSPlugin
{
    /// <summary>
    /// The members of IAcquisition as WCF operations, plus the client-side notifications.
    /// </summary>
    [ServiceContract]
    public interface IRemoteAcquisition
    {
        [OperationContract] void Initialize();

        // Camera Selection / Properties
        int CameraCount { [OperationContract] get; }
        /// <summary>
        /// The index parameter of these per-camera calls selects a camera; the example takes it
        /// from 0 up to CameraCount.
        /// </summary>
        [OperationContract] string GetCameraName(int index);
        [OperationContract] string GetCameraLocation(int index);
        [OperationContract] double GetCameraPixelSizeX(int index);
        [OperationContract] double GetCameraPixelSizeY(int index);
        [OperationContract] void SelectCamera(int index);
        /// <summary>
        /// Read-only here; the selection changes only through SelectCamera.
        /// </summary>
        int SelectedCamera { [OperationContract] get; }
        [OperationContract] bool IsCameraRetractable(int index);
        [OperationContract] bool IsCameraInserted(int index);
        [OperationContract] void InsertCamera(int index);
        [OperationContract] void RetractCamera(int index);

        // Acquisition Parameters
        double ExposureTime { [OperationContract] get; [OperationContract] set; }
        int BinningX { [OperationContract] get; [OperationContract] set; }
        int BinningY { [OperationContract] get; [OperationContract] set; }
        /// <summary>
        /// The bounds come in the order top, left, bottom, right; the example's call 0, 0, 1024,
        /// 2048 gives top 0, left 0, bottom 1024, right 2048.
        /// </summary>
        [OperationContract] void SetReadoutArea(int top, int left, int bottom, int right);
        [OperationContract] void ResetReadoutArea();
        AcquisitionProcessingOption ProcessingOption { [OperationContract] get; [OperationContract] set; }
        bool UsePackedData { [OperationContract] get; [OperationContract] set; }

        // Movie Acquisition
        double FractionExposureTime { [OperationContract] get; [OperationContract] set; }
        AcquisitionReadMode ReadMode { [OperationContract] get; [OperationContract] set; }
        TransposeSetting TransposeSetting { [OperationContract] get; [OperationContract] set; }
        string StoragePath { [OperationContract] get; [OperationContract] set; }
        string StorageFilename { [OperationContract] get; [OperationContract] set; }
        FractionsFileFormat StorageFileFormat { [OperationContract] get; [OperationContract] set; }
        bool StoreDarkReferenceImage { [OperationContract] get; [OperationContract] set; }
        bool StoreGainReferenceImage { [OperationContract] get; [OperationContract] set; }
        [OperationContract] bool ValidateStoragePath();
        [OperationContract] int GetAvailableMegabytesOnStorageLocation();
        [OperationContract] bool Revise();
        [OperationContract] void Acquire();
        [OperationContract] void AcquireWithFractions();

        // Acquisition Result Properties
        int AcquisitionResultWidth { [OperationContract] get; }
        /// <summary>
        /// The result properties have getters only; the example reads them after Acquire or
        /// AcquireWithFractions has returned.
        /// </summary>
        int AcquisitionResultHeight { [OperationContract] get; }
        PixelFormat AcquisitionResultPixelFormat { [OperationContract] get; }
        int AcquisitionResultNumberOfFractions { [OperationContract] get; }
        double AcquisitionResultDoseRate { [OperationContract] get; }

        /// <summary>
        /// Client-side only: the server's callbacks as notifications; not an operation.
        /// </summary>
        IRemoteAcquisitionNotifications Notifications { get; }
    }
}
