namespace RenlaVan.Interfaces.WCF
{
    public interface IProxy
    {
        /// <summary>
        /// Builds the endpoint and channel factory; touches no network.
        /// </summary>
        void Connect();

        void Disconnect();

        /// <summary>
        /// True only when the service answers now.
        /// </summary>
        bool Ping();
    }
}
