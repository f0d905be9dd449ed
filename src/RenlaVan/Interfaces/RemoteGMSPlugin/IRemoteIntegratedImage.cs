/*
 * Fetches the integrated image from the server as one byte array.
 */
namespace RenlaVan.Interfaces.RemoteGMSPlugin
{
    public interface IRemoteIntegratedImage
    {
        byte[] GetIntegratedImage();
    }
}
