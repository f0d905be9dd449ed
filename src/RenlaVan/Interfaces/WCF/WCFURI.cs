namespace RenlaVan.Interfaces.WCF
{
    /// <summary>
    /// Default ports and service paths, shared by the client proxies and the server's hosts.
    /// </summary>
    public static class WCFURI
    {
        public const int RemoteAcquisitionPortNumber = 8731;
        public const int RemoteDiagnosticsPortNumber = 8732;
        public const int RemoteIntegratedImagePortNumber = 8733;

        public const string RemoteAcquisitionURI = "RemoteGMSPlugin/RemoteAcquisition";
        public const string RemoteDiagnosticsURI = "RemoteGMSPlugin/RemoteDiagnostics";
        public const string RemoteIntegratedImageURI = "RemoteGMSPlugin/RemoteIntegratedImage";
    }
}
