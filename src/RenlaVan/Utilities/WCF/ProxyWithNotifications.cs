/*
 * Uses a DuplexChannelFactory whose InstanceContext wraps the sink, so server callbacks on any
 * channel the base creates, including ping channels, arrive at the same sink. Notifications hands
 * out that sink as TNotifications. Unlike Proxy, the port here is settable.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using RenlaVan.Interfaces.Dispatchers;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.MultiPC;

namespace RenlaVan.Utilities.WCF
{
    /// <summary>
    /// A duplex proxy: the server's callbacks reach the sink, which raises them as notifications
    /// on the dispatcher. The sink is disposed with the proxy.
    /// </summary>
    public abstract class ProxyWithNotifications<TChannel, TCallbacks, TNotifications, TSink> : ProxyBase<TChannel>
        where TChannel : class
        where TSink : CallbacksSinkBase, TCallbacks, TNotifications
    {
        /// <summary>
        /// Kept so that Dispose can take the sink off this stack.
        /// </summary>
        private readonly IDisposeStack DisposeStack;
        private readonly TSink Sink;

        protected ProxyWithNotifications(IDisposeStack disposeStack, IDispatcher dispatcherForNotifications, IServerModel serverModel,
            bool recoverRemoteCall, bool rethrowExceptionOnRemoteCall, TSink sink)
            : base(disposeStack, serverModel, recoverRemoteCall, rethrowExceptionOnRemoteCall)
        {
            DisposeStack = disposeStack;
            Sink = sink;
        }

        /// <summary>
        /// Settable, so the port can be changed before Connect reads it to build the address.
        /// </summary>
        protected int PortNumber { get; set; }

        protected sealed override int EndpointPortNumber => PortNumber;

        public TNotifications Notifications => Sink;

        protected sealed override ChannelFactory<TChannel> CreateChannelFactory(Binding binding, EndpointAddress address) =>
            new DuplexChannelFactory<TChannel>(new InstanceContext(Sink), binding, address);

        public override void Dispose()
        {
            // Channels are aborted first; after that, the sink is taken off the stack if it is
            // there and disposed, so it raises nothing more.
            base.Dispose();
            DisposeStack.DisposeItem(Sink);
        }
    }
}
