/*
 * The connection side of the facade: Connect reports success as a bool, and the ports it takes are
 * optional. Disconnected passes a string to its handlers, while Reconnected passes nothing.
 */
using System;
using RenlaVan.Interfaces.MultiPC;

namespace RenlaVan.Interfaces.RemoteGMSPlugin
{
    /// <summary>
    /// The connection side of the remote GMS plugin facade.
    /// </summary>
    public interface IRemoteGMSPlugin
    {
        event Action<string> Disconnected;
        event Action Reconnected;

        IServerModel ServerModel { get; }

        bool IsConnected { get; }

        bool Connect(string hostName,
                     int? acquisitionPortNumber = null,
                     int? diagnosticsPortNumber = null,
                     int? integratedImagePortNumber = null);

        void Disconnect();
    }
}
