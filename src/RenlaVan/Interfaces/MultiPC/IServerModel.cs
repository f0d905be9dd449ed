namespace RenlaVan.Interfaces.MultiPC
{
    /// <summary>
    /// The machine a service runs on; proxies build their endpoint addresses from its HostName.
    /// </summary>
    public interface IServerModel
    {
        string HostName { get; }
    }
}
