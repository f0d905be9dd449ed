/*
 * Holds an immutable host name and remote flag; proxies read only HostName through IServerModel.
 */
using RenlaVan.Interfaces.MultiPC;

namespace RenlaVan.Utilities.MultiPC
{
    public sealed class ServerModel : IServerModel
    {
        public ServerModel(bool isRemote, string hostName)
        {
            IsRemote = isRemote;
            HostName = hostName;
        }

        public bool IsRemote { get; }

        public string HostName { get; }
    }
}
