// Stand-in for the remote GMS plugin server's acquisition service: no camera is driven; settings
// are stored as set and results are computed from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using BraroTec.DigitalMicrograph.Plugin;
using RenlaVan.Interfaces.RemoteGMSPlugin;
using RenlaVan.Interfaces.WCF;

namespace RenlaVan.Stubs.RemoteGMSPluginServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class RemoteAcquisitionService : IRemoteAcquisitionWCF
    {
        private readonly StandInCamera[] Cameras;
        private readonly double DoseRate;
        private readonly List<IRemoteAcquisitionCallbacks> Clients = new List<IRemoteAcquisitionCallbacks>();
        private int[] ReadoutArea;
        private int AcquisitionCount;

        /// <param name="doseRate">Electrons per unbinned pixel and second of the simulated beam.</param>
        public RemoteAcquisitionService(StandInCamera[] cameras, double doseRate)
        {
            Cameras = cameras;
            DoseRate = doseRate;
        }

        /// <summary>
        /// Remembers the calling client, so that it is told when the server shuts down.
        /// </summary>
        public void AddClient(IRemoteAcquisitionCallbacks client)
        {
            lock (Clients)
            {
                if (!Clients.Contains(client))
                {
                    Clients.Add(client);
                }
            }
        }

        public void NotifyShuttingDown()
        {
            lock (Clients)
            {
                foreach (var client in Clients.Where(client => ((ICommunicationObject)client).State == CommunicationState.Opened))
                {
                    try
                    {
                        client.ShuttingDown(0);
                    }
                    catch (Exception)
                    {
                        // Gone already: under Mono a broken connection throws socket errors here.
                    }
                }

                Clients.Clear();
            }
        }

        /// <summary>
        /// Width × height × bytes per pixel of the last result, filled with a repeating ramp.
        /// </summary>
        public byte[] MakeIntegratedImage()
        {
            var bytesPerPixel = AcquisitionResultPixelFormat == PixelFormat.PixelFormat_Float32 ? 4 : 2;
            var image = new byte[AcquisitionResultWidth * AcquisitionResultHeight * bytesPerPixel];
            for (var i = 0; i < image.Length; i++)
            {
                image[i] = (byte)(i % 251);
            }

            return image;
        }

        private StandInCamera Camera(int index)
        {
            if (index < 0 || index >= Cameras.Length)
            {
                throw new FaultException($"Camera index {index} is out of range: there are {Cameras.Length} cameras");
            }

            return Cameras[index];
        }

        public IRemoteAcquisitionNotifications Notifications => null; // client-side only

        public void Initialize() { }

        public int CameraCount => Cameras.Length;
        public string GetCameraName(int index) => Camera(index).Name;
        public string GetCameraLocation(int index) => Camera(index).Location;
        public double GetCameraPixelSizeX(int index) => Camera(index).PixelSizeX;
        public double GetCameraPixelSizeY(int index) => Camera(index).PixelSizeY;

        public void SelectCamera(int index)
        {
            Camera(index);
            SelectedCamera = index;
            ReadoutArea = null;
        }

        public int SelectedCamera { get; private set; }
        public bool IsCameraRetractable(int index) => Camera(index).Retractable;
        public bool IsCameraInserted(int index) => Camera(index).Inserted;
        public void InsertCamera(int index) { Camera(index).Inserted = true; }

        public void RetractCamera(int index)
        {
            if (!Camera(index).Retractable)
            {
                throw new FaultException($"Camera {index} is not retractable");
            }

            Camera(index).Inserted = false;
        }

        public double ExposureTime { get; set; } = 1;
        public int BinningX { get; set; } = 1;
        public int BinningY { get; set; } = 1;
        public void SetReadoutArea(int top, int left, int bottom, int right) { ReadoutArea = new[] { top, left, bottom, right }; }
        public void ResetReadoutArea() { ReadoutArea = null; }
        public AcquisitionProcessingOption ProcessingOption { get; set; } = AcquisitionProcessingOption.AcquisitionProcessingOption_GainNormalized;
        public bool UsePackedData { get; set; }
        public double FractionExposureTime { get; set; } = 0.1;
        public AcquisitionReadMode ReadMode { get; set; }
        public TransposeSetting TransposeSetting { get; set; }
        public string StoragePath { get; set; } = string.Empty;
        public string StorageFilename { get; set; } = string.Empty;
        public FractionsFileFormat StorageFileFormat { get; set; }
        public bool StoreDarkReferenceImage { get; set; }
        public bool StoreGainReferenceImage { get; set; }

        public bool ValidateStoragePath() => Directory.Exists(StoragePath);

        /// <summary>
        /// Free space of the mounted drive that holds the storage path.
        /// </summary>
        public int GetAvailableMegabytesOnStorageLocation()
        {
            if (!ValidateStoragePath())
            {
                throw new FaultException($"Storage path '{StoragePath}' does not exist");
            }

            var path = Path.GetFullPath(StoragePath);
            var drive = DriveInfo.GetDrives().Where(d => path.StartsWith(d.Name)).OrderByDescending(d => d.Name.Length).First();
            return (int)(drive.AvailableFreeSpace / (1024 * 1024));
        }

        /// <summary>
        /// True when the settings fit the selected camera.
        /// </summary>
        public bool Revise()
        {
            var camera = Camera(SelectedCamera);
            var area = Area(camera);
            return ExposureTime > 0 && BinningX >= 1 && BinningY >= 1 &&
                   area[0] >= 0 && area[1] >= 0 && area[0] < area[2] && area[1] < area[3] && area[2] <= camera.Height && area[3] <= camera.Width;
        }

        /// <summary>
        /// Top, left, bottom, right of the readout area, or of the whole camera when none is set.
        /// </summary>
        private int[] Area(StandInCamera camera) => ReadoutArea ?? new[] { 0, 0, camera.Height, camera.Width };

        public void Acquire() { Acquire(false); }
        public void AcquireWithFractions() { Acquire(true); }

        private void Acquire(bool withFractions)
        {
            var area = Area(Camera(SelectedCamera));
            var width = (area[3] - area[1]) / BinningX;
            var height = (area[2] - area[0]) / BinningY;
            var rotatedByQuarter = (int)TransposeSetting >= 256 && TransposeSetting != TransposeSetting.TransposeSetting_DigitalMicrograph;
            AcquisitionResultWidth = rotatedByQuarter ? height : width;
            AcquisitionResultHeight = rotatedByQuarter ? width : height;
            AcquisitionResultPixelFormat = ProcessingOption == AcquisitionProcessingOption.AcquisitionProcessingOption_Unprocessed
                ? PixelFormat.PixelFormat_UInt16
                : PixelFormat.PixelFormat_Float32;
            AcquisitionResultNumberOfFractions = withFractions ? Math.Max(1, (int)Math.Round(ExposureTime / FractionExposureTime)) : 0;
            AcquisitionResultDoseRate = DoseRate * BinningX * BinningY;

            var number = ++AcquisitionCount;
            var client = OperationContext.Current.GetCallbackChannel<IRemoteAcquisitionCallbacks>();
            client.ExposureFinished(number);
            client.AcquisitionFinished(number);
            if (withFractions)
            {
                client.StorageFinished(number);
            }
        }

        public int AcquisitionResultWidth { get; private set; }
        public int AcquisitionResultHeight { get; private set; }
        public PixelFormat AcquisitionResultPixelFormat { get; private set; }
        public int AcquisitionResultNumberOfFractions { get; private set; }
        public double AcquisitionResultDoseRate { get; private set; }
    }
}
