/*
 * Lists the processing levels for IAcquisition.ProcessingOption; numbering starts at 1, so the
 * default 0 names no member.
 */
using System.Runtime.InteropServices;

namespace BraroTec.DigitalMicrograph.Plugin {
    #pragma warning disable 1591
    
    
    public enum AcquisitionProcessingOption {
        
        AcquisitionProcessingOption_Unprocessed = 1,
        
        AcquisitionProcessingOption_DarkSubtracted = 2,
        
        AcquisitionProcessingOption_GainNormalized = 3,
    }
}
