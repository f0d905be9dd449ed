/*
 * Gives ProxyBase a plain ChannelFactory for request/response contracts and routes the endpoint
 * port to PortNumber. Addressing, retries and pings all come from ProxyBase.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.MultiPC;

namespace RenlaVan.Utilities.WCF
{
    /// <summary>
    /// A request/response proxy; the derived class gives its port.
    /// </summary>
    public abstract class Proxy<TChannel> : ProxyBase<TChannel> where TChannel : class
    {
        protected Proxy(IDisposeStack disposeStack, IServerModel serverModel, bool recoverRemoteCall, bool rethrowExceptionOnRemoteCall)
            : base(disposeStack, serverModel, recoverRemoteCall, rethrowExceptionOnRemoteCall)
        {
        }

        protected abstract int PortNumber { get; }

        /// <summary>
        /// Sealed, so a derived proxy supplies its port only through PortNumber.
        /// </summary>
        protected sealed override int EndpointPortNumber => PortNumber;

        protected sealed override ChannelFactory<TChannel> CreateChannelFactory(Binding binding, EndpointAddress address) =>
            new ChannelFactory<TChannel>(binding, address);
    }
}
