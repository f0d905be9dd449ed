using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.MultiPC;
using RenlaVan.Interfaces.WCF;

namespace RenlaVan.Utilities.WCF
{
    /// <summary>
    /// The logic shared by Proxy and ProxyWithNotifications: net.tcp channels to
    /// net.tcp://{HostName}:{port}/{RawURI}, one current channel for calls and a fresh one per ping.
    /// Each channel has a factory of its own: under Mono, aborting a channel disposes its factory.
    /// </summary>
    public abstract class ProxyBase<TChannel> : IProxy, IDisposable where TChannel : class
    {
        private readonly object Sync = new object();
        private readonly IServerModel ServerModel;
        private readonly bool RecoverRemoteCall;
        private readonly bool RethrowExceptionOnRemoteCall;

        private Binding Binding;
        private EndpointAddress Address;
        private ChannelFactory<TChannel> ChannelFactory;
        private TChannel Channel;

        protected ProxyBase(IDisposeStack disposeStack, IServerModel serverModel, bool recoverRemoteCall, bool rethrowExceptionOnRemoteCall)
        {
            ServerModel = serverModel;
            RecoverRemoteCall = recoverRemoteCall;
            RethrowExceptionOnRemoteCall = rethrowExceptionOnRemoteCall;
            disposeStack.Push(this);
        }

        protected abstract string RawURI { get; }
        protected abstract bool StreamingMode { get; }

        /// <summary>
        /// The port of the endpoint, read when Connect builds it.
        /// </summary>
        protected abstract int EndpointPortNumber { get; }

        public IProxy ProxyItf => this;

        protected abstract ChannelFactory<TChannel> CreateChannelFactory(Binding binding, EndpointAddress address);

        void IProxy.Connect()
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            if (StreamingMode)
            {
                binding.TransferMode = TransferMode.Streamed;
                binding.MaxReceivedMessageSize = long.MaxValue;
                binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            }

            lock (Sync)
            {
                Close();
                Binding = binding;
                Address = new EndpointAddress($"net.tcp://{ServerModel.HostName}:{EndpointPortNumber}/{RawURI}");
            }
        }

        void IProxy.Disconnect()
        {
            lock (Sync)
            {
                Close();
            }
        }

        bool IProxy.Ping()
        {
            ChannelFactory<TChannel> channelFactory;
            lock (Sync)
            {
                if (Address is null)
                {
                    return false;
                }

                channelFactory = CreateChannelFactory(Binding, Address);
            }

            // Aborted rather than closed: under Mono, closing an idle duplex channel waits out
            // its close timeout.
            var channel = (ICommunicationObject)channelFactory.CreateChannel();
            try
            {
                channel.Open();
                return true;
            }
            catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
            {
                return false;
            }
            finally
            {
                channel.Abort();
                channelFactory.Abort();
            }
        }

        protected TResult DoRemoteCall<TResult>(Func<TChannel, TResult> call)
        {
            var channel = CurrentChannel(null);
            try
            {
                return call(channel);
            }
            catch (Exception exception) when (RecoverRemoteCall && IsConnectionLost(exception))
            {
                try
                {
                    return call(CurrentChannel(channel));
                }
                catch (Exception) when (!RethrowExceptionOnRemoteCall)
                {
                    return default;
                }
            }
            catch (Exception) when (!RethrowExceptionOnRemoteCall)
            {
                return default;
            }
        }

        protected void DoRemoteCall(Action<TChannel> call)
        {
            DoRemoteCall(channel =>
            {
                call(channel);
                return true;
            });
        }

        private static bool IsConnectionLost(Exception exception) =>
            exception is CommunicationException && !(exception is FaultException) || exception is TimeoutException;

        /// <summary>
        /// Creates a channel when there is none, or when the given broken one is still current.
        /// </summary>
        private TChannel CurrentChannel(TChannel broken)
        {
            lock (Sync)
            {
                if (Channel is null || Channel == broken)
                {
                    Abort();
                    ChannelFactory = CreateChannelFactory(Binding, Address);
                    Channel = ChannelFactory.CreateChannel();
                }

                return Channel;
            }
        }

        private void Close()
        {
            Abort();
            Binding = null;
            Address = null;
        }

        private void Abort()
        {
            ((ICommunicationObject)Channel)?.Abort();
            ChannelFactory?.Abort();
            Channel = null;
            ChannelFactory = null;
        }

        public virtual void Dispose()
        {
            lock (Sync)
            {
                Close();
            }
        }
    }
}
