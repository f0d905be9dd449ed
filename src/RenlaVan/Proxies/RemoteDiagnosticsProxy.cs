/*
 * Client proxy for the remote diagnostics service. Each IRemoteDiagnostics member wraps one call
 * on the IRemoteDiagnosticsWCF channel in DoRemoteCall from the Proxy base class. The endpoint
 * comes from the fixed diagnostics URI plus the port supplied at construction, in non-streaming
 * mode.
 */
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.MultiPC;
using RenlaVan.Interfaces.RemoteGMSPlugin;
using RenlaVan.Interfaces.WCF;
using RenlaVan.Utilities.WCF;

namespace RenlaVan.Proxies
{
    #region Proxy

    public sealed class RemoteDiagnosticsProxy : Proxy<IRemoteDiagnosticsWCF>,
                                                 IRemoteDiagnostics
    {
        #region Private members

        protected override string RawURI => WCFURI.RemoteDiagnosticsURI;
        /// <summary>
        /// Get-only, so the port passed to the constructor stays fixed for the proxy's lifetime.
        /// </summary>
        protected override int PortNumber { get; }
        protected override bool StreamingMode => false;

        #endregion

        #region Constructor

        /// <summary>
        /// recoverRemoteCall and rethrowExceptionOnRemoteCall are handed to the base class as
        /// given; this class does not read them itself.
        /// </summary>
        public RemoteDiagnosticsProxy(IDisposeStack disposeStack,
                                     IServerModel serverModel,
                                     int portNumber,
                                     bool recoverRemoteCall,
                                     bool rethrowExceptionOnRemoteCall) : base(disposeStack, serverModel, recoverRemoteCall, rethrowExceptionOnRemoteCall)
        {
            PortNumber = portNumber;
        }

        #endregion

        #region IRemoteDiagnostics

        /// <summary>
        /// The members are explicit interface implementations and callers must go through
        /// IRemoteDiagnostics; each lambda captures its argument and issues exactly one channel
        /// call.
        /// </summary>
        void IRemoteDiagnostics.PrintDebug(string message) { DoRemoteCall(channel => channel.PrintDebug(message)); }
        void IRemoteDiagnostics.PrintResult(string message) { DoRemoteCall(channel => channel.PrintResult(message)); }
        /// <summary>
        /// Expression-bodied properties issue a fresh remote call on every read; nothing is cached
        /// locally.
        /// </summary>
        int IRemoteDiagnostics.PluginVersion => DoRemoteCall(channel => channel.PluginVersion);
        string IRemoteDiagnostics.DigitalMicrographVersion => DoRemoteCall(channel => channel.DigitalMicrographVersion);

        bool IRemoteDiagnostics.ShowAcquiredImagesInDigitalMicrograph
        {
            get => DoRemoteCall(channel => channel.ShowAcquiredImagesInDigitalMicrograph);
            set => DoRemoteCall(channel => channel.ShowAcquiredImagesInDigitalMicrograph = value);
        }

        #endregion
    }

    #endregion
}
