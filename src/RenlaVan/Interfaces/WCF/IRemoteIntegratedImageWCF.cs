using System.IO;
using System.ServiceModel;

namespace RenlaVan.Interfaces.WCF
{
    /// <summary>
    /// Served with streamed transfer, so the image is not buffered as one message.
    /// </summary>
    [ServiceContract]
    public interface IRemoteIntegratedImageWCF
    {
        [OperationContract] IntegratedImageStreamDetails GetIntegratedImageStream();
    }

    /// <summary>
    /// Size is the number of bytes the stream holds.
    /// </summary>
    [MessageContract]
    public class IntegratedImageStreamDetails
    {
        [MessageHeader] public long Size;
        [MessageBodyMember] public Stream Stream;
    }
}
