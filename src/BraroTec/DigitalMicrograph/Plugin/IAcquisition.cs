/*
 * Declares the COM interface that managed code uses to drive camera acquisition in the plugin. It
 * covers listing cameras by index, selecting, inserting or retracting one, and setting exposure,
 * binning, readout area, processing and movie options. It also covers choosing where fractions are
 * stored, starting Acquire or AcquireWithFractions, and reading back the result's size, pixel
 * format, fraction count and dose rate. Each member is a call into the COM object and no values
 * are held on the managed side. Enums from this namespace cross the boundary as their int values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Security;

namespace BraroTec.DigitalMicrograph.Plugin {
    /// <summary>
    /// ComImport with no InterfaceType attribute makes this a dual interface, so early-bound calls
    /// go through the vtable in declaration order; inserting, removing or reordering members shifts
    /// every later slot and calls the wrong native method. The Guid is the interface ID used when a
    /// COM object is cast to this type.
    /// </summary>
    [Guid("56C652DE-583F-490E-B4C1-60DDEEB2BAA0")]
    [ComImport()]
    public interface IAcquisition {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Initialize();
        
        // Camera Selection / Properties
        [DispId(2)]
        int CameraCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
        }
        
        /// <summary>
        /// Per-camera queries take an explicit index rather than acting on SelectedCamera; the
        /// returned BSTR is converted to a managed string and freed by the interop marshaller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCameraName([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCameraLocation([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        double GetCameraPixelSizeX([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        double GetCameraPixelSizeY([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void SelectCamera([In()] int index);
        
        /// <summary>
        /// Read-only here, since no setter is declared; SelectCamera is the member that takes a
        /// camera index to select.
        /// </summary>
        [DispId(8)]
        int SelectedCamera {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            get;
        }
        
        /// <summary>
        /// By default a bool crosses COM as a VARIANT_BOOL, so the native side returns -1 for true
        /// rather than 1; the marshaller maps any nonzero value to true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        bool IsCameraRetractable([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        bool IsCameraInserted([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void InsertCamera([In()] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void RetractCamera([In()] int index);
        
        // Acquisition Parameters
         
        [DispId(13)]
        double ExposureTime {
            // Getter and setter share DispId 13; late-bound callers tell them apart by
            // property-get versus property-put invocation, while early-bound calls use two
            // separate vtable slots.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            [param: In()]
            set;
        }
        
        [DispId(14)]
        int BinningX {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(14)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(14)]
            [param: In()]
            set;
        }
        
        [DispId(15)]
        int BinningY {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(15)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(15)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// Arguments are ordered top, left, bottom, right, not x, y, width, height; since all four
        /// are int, swapping them still compiles.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void SetReadoutArea(int top, int left, int bottom, int right);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void ResetReadoutArea();
        
        /// <summary>
        /// The enum is passed as its int value with no range check, so a cast such as
        /// (AcquisitionProcessingOption)0 reaches the plugin unchanged.
        /// </summary>
        [DispId(18)]
        AcquisitionProcessingOption ProcessingOption {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(18)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(18)]
            [param: In()]
            set;
        }
        
        [DispId(19)]
        bool UsePackedData {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(19)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(19)]
            [param: In()]
            set;
        }
        
        // Movie Acquisition
         
        [DispId(20)]
        double FractionExposureTime {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(20)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(20)]
            [param: In()]
            set;
        }
        
        [DispId(21)]
        AcquisitionReadMode ReadMode {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(21)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(21)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// Several TransposeSetting names share a value, so a value read back may print under
        /// another name than the one set; for example, Rotate180FlipXY and RotateNoneFlipNone are
        /// both 0.
        /// </summary>
        [DispId(22)]
        TransposeSetting TransposeSetting {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(22)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(22)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// Both accessors marshal as BSTR; a null managed string is passed as a null BSTR.
        /// </summary>
        [DispId(23)]
        string StoragePath {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(23)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(23)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(24)]
        string StorageFilename {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(24)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(24)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(25)]
        FractionsFileFormat StorageFileFormat {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(25)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(25)]
            [param: In()]
            set;
        }
        
        [DispId(26)]
        bool StoreDarkReferenceImage {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(26)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(26)]
            [param: In()]
            set;
        }
        
        [DispId(27)]
        bool StoreGainReferenceImage {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(27)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(27)]
            [param: In()]
            set;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        bool ValidateStoragePath();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        int GetAvailableMegabytesOnStorageLocation();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        bool Revise();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        void Acquire();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        void AcquireWithFractions();
        
        // Acquisition Result Properties
        [DispId(33)]
        int AcquisitionResultWidth {
            // Result members have getters only; width and height are plain ints, and the element
            // type comes separately from AcquisitionResultPixelFormat.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(33)]
            get;
        }
        
        [DispId(34)]
        int AcquisitionResultHeight {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(34)]
            get;
        }
        
        /// <summary>
        /// Arrives as the int value of PixelFormat, where 0 is PixelFormat_Unknown.
        /// </summary>
        [DispId(35)]
        PixelFormat AcquisitionResultPixelFormat {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(35)]
            get;
        }
        
        [DispId(36)]
        int AcquisitionResultNumberOfFractions {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(36)]
            get;
        }
        
        [DispId(37)]
        double AcquisitionResultDoseRate {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(37)]
            get;
        }
    }
}
