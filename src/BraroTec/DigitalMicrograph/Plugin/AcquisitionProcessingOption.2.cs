using System.Runtime.InteropServices;

namespace BraroTec.DigitalMicrograph.Plugin {
    #pragma warning disable 1591
    
    
    /// <summary>
    /// Values start at 1, so a default zero is not a valid processing option.
    /// </summary>
    [TypeIdentifier("F724053D-1F09-4AA5-8A26-A7BBFE1BB261", "BraroTec.DigitalMicrograph.Plugin.AcquisitionProcessingOption")]
    public enum AcquisitionProcessingOption {
        
        AcquisitionProcessingOption_Unprocessed = 1,
        
        AcquisitionProcessingOption_DarkSubtracted = 2,
        
        AcquisitionProcessingOption_GainNormalized = 3,
    }
}
