/*
 * Declares a COM interface for reading plugin and host version information, toggling the
 * ShowAcquiredImagesInDigitalMicrograph flag and sending text at two levels, debug and result. It
 * is dual like IAcquisition, so member order fixes the vtable layout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Security;

namespace BraroTec.DigitalMicrograph.Plugin {
    [Guid("0AAE5689-8EA3-4945-80AE-142093BD262A")]
    [ComImport()]
    public interface IDiagnostics {
        /// <summary>
        /// The plugin version comes back as an int, while the host version is a BSTR string.
        /// </summary>
        [DispId(1)]
        int PluginVersion {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        string DigitalMicrographVersion {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(3)]
        bool ShowAcquiredImagesInDigitalMicrograph {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// The message is copied into a BSTR for the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void PrintDebug([In()] [MarshalAs(UnmanagedType.BStr)] string message);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void PrintResult([In()] [MarshalAs(UnmanagedType.BStr)] string message);
    }
}
