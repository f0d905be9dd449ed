/*
 * Lists the file formats for IAcquisition.StorageFileFormat, which pass over COM as their int
 * values 0 to 2.
 */
using System.Runtime.InteropServices;

namespace BraroTec.DigitalMicrograph.Plugin {
    #pragma warning disable 1591
    
    
    public enum FractionsFileFormat {
        
        FractionsFileFormat_MRC_STACK = 0,
        
        FractionsFileFormat_MULTIPAGE_TIFF = 1,
        
        FractionsFileFormat_MULTIPAGE_TIFF_LZW = 2,
    }
}
