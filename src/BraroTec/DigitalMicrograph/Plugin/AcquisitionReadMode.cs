/*
 * Lists the sensor read modes for IAcquisition.ReadMode, numbered 0 to 2 and passed over COM as
 * ints.
 */
using System.Runtime.InteropServices;

namespace BraroTec.DigitalMicrograph.Plugin {
    #pragma warning disable 1591
    
    
    public enum AcquisitionReadMode {
        
        AcquisitionReadMode_Linear = 0,
        
        AcquisitionReadMode_Counting = 1,
        
        AcquisitionReadMode_CountingAndSuperResolution = 2,
    }
}
