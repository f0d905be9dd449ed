using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace RenlaVan.Utilities.WCF
{
    /// <summary>
    /// The net.tcp binding of the services, the same on client and server.
    /// </summary>
    public static class WCFBinding
    {
        /// <summary>
        /// Streaming needs large quotas: Mono reads a streamed body as one base64 string.
        /// </summary>
        public static Binding Create(bool streamingMode)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            if (streamingMode)
            {
                binding.TransferMode = TransferMode.Streamed;
                binding.MaxReceivedMessageSize = long.MaxValue;
                binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            }

            return binding;
        }
    }
}
