namespace RenlaVan.Interfaces.WCF
{
    public interface IProxy
    {
        /// <summary>
        /// Builds the endpoint address; touches no network.
        /// </summary>
        void Connect();

        void Disconnect();

        /// <summary>
        /// True only when the service answers now.
        /// </summary>
        bool Ping();
    }
}
