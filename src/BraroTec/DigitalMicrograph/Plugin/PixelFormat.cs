/*
 * Lists pixel element types numbered 0 to 14, with 0 meaning unknown, as returned by
 * IAcquisition.AcquisitionResultPixelFormat; they cross COM as plain ints, so an out-of-range
 * number still converts without error.
 */
using System.Runtime.InteropServices;

namespace BraroTec.DigitalMicrograph.Plugin {
    #pragma warning disable 1591
    
    
    public enum PixelFormat {
        
        PixelFormat_Unknown = 0,
        
        PixelFormat_UInt4 = 1,
        
        PixelFormat_UInt8 = 2,
        
        PixelFormat_UInt16 = 3,
        
        PixelFormat_UInt32 = 4,
        
        PixelFormat_Int8 = 5,
        
        PixelFormat_Int16 = 6,
        
        PixelFormat_Int32 = 7,
        
        PixelFormat_Float32 = 8,
        
        PixelFormat_Double64 = 9,
        
        PixelFormat_Complex32 = 10,
        
        PixelFormat_Complex64 = 11,
        
        PixelFormat_Complex128 = 12,
        
        PixelFormat_RGB24 = 13,
        
        PixelFormat_RGBA32 = 14,
    }
}
