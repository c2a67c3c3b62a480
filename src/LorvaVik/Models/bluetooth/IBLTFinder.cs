/*
 * Declares Bluetooth discovery and connection: listing devices as InTheHand BluetoothDeviceInfo
 * objects, opening settings, opening by name, closing and a timeout.
 */
using InTheHand.Net.Sockets;
using System.Collections.Generic;

namespace LorvaVik.Models.bluetooth
{
    public interface IBLTFinder
    {
        List<BluetoothDeviceInfo> GetBLTDevList();
        void OpenSettings();
        bool Open(string name);
        void Close();
        int TimeOut { get; set; }
        bool IsOpen { get; }
    }
}
