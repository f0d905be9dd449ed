/*
 * Exposes the diagnostics operations as a WCF contract without adding anything.
 */
using System.ServiceModel;
using RenlaVan.Interfaces.RemoteGMSPlugin;

namespace RenlaVan.Interfaces.WCF
{
    [ServiceContract]
    public interface IRemoteDiagnosticsWCF : IRemoteDiagnostics
    {
    }
}
