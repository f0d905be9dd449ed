using System.ServiceModel;

namespace RenlaVan.Interfaces.RemoteGMSPlugin
{
    /// <summary>
    /// The callback contract of the acquisition service; the server calls these one way.
    /// </summary>
    public interface IRemoteAcquisitionCallbacks
    {
        [OperationContract(IsOneWay = true)] void ExposureFinished(int value);
        [OperationContract(IsOneWay = true)] void AcquisitionFinished(int value);
        [OperationContract(IsOneWay = true)] void StorageFinished(int value);
        [OperationContract(IsOneWay = true)] void ShuttingDown(int value);
    }
}
