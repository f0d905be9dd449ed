/*
 * WCF contract with two message operations, two version getters and one settable flag; each
 * accessor is a separate service operation.
 */
using System.ServiceModel;

namespace RenlaVan.Interfaces.RemoteGMSPlugin
{
    [ServiceContract]
    public interface IRemoteDiagnostics
    {
        [OperationContract] void PrintDebug(string message);
        [OperationContract] void PrintResult(string message);
        int PluginVersion { [OperationContract] get; }
        string DigitalMicrographVersion { [OperationContract] get; }
        bool ShowAcquiredImagesInDigitalMicrograph { [OperationContract] get; [OperationContract] set; }
    }
}
