/*
 * Names the orientation options set through IAcquisition.TransposeSetting. Each of the sixteen
 * rotate-and-flip names shares its value with exactly one other, so they map to eight values;
 * DigitalMicrograph stands apart at 65535.
 */
using System.Runtime.InteropServices;

namespace BraroTec.DigitalMicrograph.Plugin {
    #pragma warning disable 1591
    
    
    public enum TransposeSetting {
        
        TransposeSetting_RotateNoneFlipNone = 0,
        
        TransposeSetting_RotateNoneFlipX = 1,
        
        TransposeSetting_RotateNoneFlipY = 2,
        
        TransposeSetting_RotateNoneFlipXY = 3,
        
        /// <summary>
        /// Rotate270FlipXY below is also 258, so parsing or printing this value cannot tell the two
        /// names apart, and Enum.ToString may return either one.
        /// </summary>
        TransposeSetting_Rotate90FlipNone = 258,
        
        TransposeSetting_Rotate90FlipX = 256,
        
        TransposeSetting_Rotate90FlipY = 259,
        
        TransposeSetting_Rotate90FlipXY = 257,
        
        TransposeSetting_Rotate180FlipNone = 3,
        
        TransposeSetting_Rotate180FlipX = 2,
        
        TransposeSetting_Rotate180FlipY = 1,
        
        TransposeSetting_Rotate180FlipXY = 0,
        
        TransposeSetting_Rotate270FlipNone = 257,
        
        TransposeSetting_Rotate270FlipX = 259,
        
        TransposeSetting_Rotate270FlipY = 256,
        
        TransposeSetting_Rotate270FlipXY = 258,
        
        TransposeSetting_DigitalMicrograph = 65535,
    }
}
