// Stand-in for the remote GMS plugin server: hosts the three services on net.tcp at localhost.
// It starts and stops in-process, so tests use it as the program below does.
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using RenlaVan.Interfaces.RemoteGMSPlugin;
using RenlaVan.Interfaces.WCF;
using RenlaVan.Utilities.WCF;

namespace RenlaVan.Stubs.RemoteGMSPluginServer
{
    public sealed class StandInServer : IDisposable
    {
        private readonly int[] PortNumbers;
        private readonly List<IContextChannel> Sessions = new List<IContextChannel>();
        private ServiceHost[] Hosts = new ServiceHost[0];

        public StandInServer(StandInCamera[] cameras, double doseRate, TextWriter log,
                             int acquisitionPortNumber, int diagnosticsPortNumber, int integratedImagePortNumber)
        {
            Acquisition = new RemoteAcquisitionService(cameras, doseRate);
            Diagnostics = new RemoteDiagnosticsService(TextWriter.Synchronized(log));
            IntegratedImage = new RemoteIntegratedImageService(Acquisition);
            PortNumbers = new[] { acquisitionPortNumber, diagnosticsPortNumber, integratedImagePortNumber };
        }

        public RemoteAcquisitionService Acquisition { get; }
        public RemoteDiagnosticsService Diagnostics { get; }
        public RemoteIntegratedImageService IntegratedImage { get; }

        public void Start()
        {
            Hosts = new[]
            {
                Host(Acquisition, typeof(IRemoteAcquisitionWCF), PortNumbers[0], WCFURI.RemoteAcquisitionURI, false),
                Host(Diagnostics, typeof(IRemoteDiagnosticsWCF), PortNumbers[1], WCFURI.RemoteDiagnosticsURI, false),
                Host(IntegratedImage, typeof(IRemoteIntegratedImageWCF), PortNumbers[2], WCFURI.RemoteIntegratedImageURI, true),
            };
            foreach (var host in Hosts)
            {
                host.Description.Endpoints[0].EndpointBehaviors.Add(new ClientRegistration(this, host == Hosts[0] ? Acquisition : null));
                host.Open();
            }
        }

        /// <summary>
        /// Tells the connected clients ShuttingDown, then ends their sessions and closes the hosts,
        /// as the end of the server's process would: under Mono, closing a host leaves them open.
        /// </summary>
        public void Stop()
        {
            Acquisition.NotifyShuttingDown();
            lock (Sessions)
            {
                Sessions.ForEach(session => session.Abort());
                Sessions.Clear();
            }

            foreach (var host in Hosts)
            {
                try
                {
                    host.Close(TimeSpan.FromSeconds(1));
                }
                catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
                {
                    host.Abort();
                }
            }

            Hosts = new ServiceHost[0];
        }

        public void Dispose() { Stop(); }

        private static ServiceHost Host(object service, Type contract, int portNumber, string uri, bool streamed)
        {
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, WCFBinding.Create(streamed), $"net.tcp://localhost:{portNumber}/{uri}");
            return host;
        }

        /// <summary>
        /// Remembers the session of each calling client and, on the acquisition service, its
        /// callback channel.
        /// </summary>
        private sealed class ClientRegistration : IEndpointBehavior, IDispatchMessageInspector
        {
            private readonly StandInServer Server;
            private readonly RemoteAcquisitionService Acquisition;

            public ClientRegistration(StandInServer server, RemoteAcquisitionService acquisition)
            {
                Server = server;
                Acquisition = acquisition;
            }

            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                var session = OperationContext.Current.Channel;
                lock (Server.Sessions)
                {
                    if (!Server.Sessions.Contains(session))
                    {
                        Server.Sessions.Add(session);
                    }
                }

                Acquisition?.AddClient(OperationContext.Current.GetCallbackChannel<IRemoteAcquisitionCallbacks>());
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState) { }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
                endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
            }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
            public void Validate(ServiceEndpoint endpoint) { }
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class RemoteDiagnosticsService : IRemoteDiagnosticsWCF
    {
        private readonly TextWriter Log;

        public RemoteDiagnosticsService(TextWriter log) { Log = log; }

        public void PrintDebug(string message) { Log.WriteLine($"Debug: {message}"); }
        public void PrintResult(string message) { Log.WriteLine($"Result: {message}"); }

        /// <summary>
        /// The stand-in's own version: there is no plugin or DigitalMicrograph behind it.
        /// </summary>
        public int PluginVersion => GetType().Assembly.GetName().Version.Major;
        public string DigitalMicrographVersion => $"stand-in {GetType().Assembly.GetName().Version}";

        public bool ShowAcquiredImagesInDigitalMicrograph { get; set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class RemoteIntegratedImageService : IRemoteIntegratedImageWCF
    {
        private readonly RemoteAcquisitionService Acquisition;

        public RemoteIntegratedImageService(RemoteAcquisitionService acquisition) { Acquisition = acquisition; }

        public IntegratedImageStreamDetails GetIntegratedImageStream()
        {
            var image = Acquisition.MakeIntegratedImage();
            return new IntegratedImageStreamDetails { Size = image.Length, Stream = new MemoryStream(image) };
        }
    }
}
