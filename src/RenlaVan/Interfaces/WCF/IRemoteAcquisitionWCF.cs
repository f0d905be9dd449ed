/*
 * Adds the server-to-client callback contract to the acquisition operations, which makes the
 * service duplex.
 */
using System.ServiceModel;
using RenlaVan.Interfaces.RemoteGMSPlugin;

namespace RenlaVan.Interfaces.WCF
{
    [ServiceContract(CallbackContract = typeof(IRemoteAcquisitionCallbacks))]
    public interface IRemoteAcquisitionWCF : IRemoteAcquisition
    {
    }
}
