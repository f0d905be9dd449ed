/*
 * Fetches one image as a byte array converted from a COM SAFEARRAY of unsigned bytes; the array
 * carries no width, height or pixel format of its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Security;

namespace BraroTec.DigitalMicrograph.Plugin {
    [Guid("756F9080-EDF3-4910-A0E7-7ADFFCF37BA7")]
    [ComImport()]
    public interface IIntegratedImage {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]
        byte[] GetIntegratedImage();
    }
}
