using System;

namespace Alvono.Forms.Interfaces
{
    public interface IConnectivity
    {
        /// <summary>
        /// Subscribers get a bool with each change; IsConnected can be read at any time.
        /// </summary>
        event EventHandler<bool> ConnectivityChanged;
        
        /// <summary>
        /// Check connection is OK or not
        /// </summary>
        /// <param name="onlyWifi"></param>
        /// <returns></returns>
        bool CheckConnection(bool onlyWifi);

        /// <summary>
        /// IsConnected returns connectivity status
        /// </summary>
        bool IsConnected { get; }
    }
}
