/*
 * Contract to connect with an SSID and password, disconnect, and report connection state.
 */
using System;

namespace telteBex
{
    public interface IWifiConnector
    {
        void ConnectToWifiAsync (String ssid,String password);
        void Disconnect();
        Boolean isConnected();
    }
}
