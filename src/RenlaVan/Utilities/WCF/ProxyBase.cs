using System;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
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
            lock (Sync)
            {
                Close();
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

                channelFactory = CreateChannelFactory(WCFBinding.Create(StreamingMode), Address);
            }

            // Under Mono, creating a net.tcp channel already connects. The channel is aborted
            // rather than closed: under Mono, closing an idle duplex channel waits out its timeout.
            ICommunicationObject channel = null;
            try
            {
                channel = (ICommunicationObject)channelFactory.CreateChannel();
                channel.Open();
                return true;
            }
            catch (Exception exception) when (IsConnectionLost(exception))
            {
                // The current channel lost its connection too, and under Mono a duplex channel
                // does not notice: its next call would wait out the send timeout. Drop it, so the
                // next call opens a fresh channel.
                lock (Sync)
                {
                    Abort();
                }

                return false;
            }
            finally
            {
                channel?.Abort();
                channelFactory.Abort();
            }
        }

        protected TResult DoRemoteCall<TResult>(Func<TChannel, TResult> call)
        {
            TChannel channel = null;
            try
            {
                channel = CurrentChannel(null);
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

        /// <summary>
        /// WCF reports a broken connection as a CommunicationException or a TimeoutException; under
        /// Mono the net.tcp transport also lets the socket's IOException or SocketException through.
        /// </summary>
        private static bool IsConnectionLost(Exception exception) =>
            exception is CommunicationException && !(exception is FaultException) ||
            exception is TimeoutException || exception is IOException || exception is SocketException;

        /// <summary>
        /// Creates a channel when there is none, or when the given broken one is still current;
        /// under Mono this connects.
        /// </summary>
        private TChannel CurrentChannel(TChannel broken)
        {
            lock (Sync)
            {
                if (Channel is null || Channel == broken)
                {
                    Abort();
                    ChannelFactory = CreateChannelFactory(WCFBinding.Create(StreamingMode), Address);
                    Channel = ChannelFactory.CreateChannel();
                }

                return Channel;
            }
        }

        private void Close()
        {
            Abort();
            Address = null;
        }

        private void Abort()
        {
            ((ICommunicationObject)Channel)?.Abort();
            ChannelFactory?.Abort();
            Channel = null;
            ChannelFactory = null;
        }

        public virtual void Dispose() { ProxyItf.Disconnect(); }
    }
}
