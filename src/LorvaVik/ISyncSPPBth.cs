/*
 * Declares a synchronous serial link used one byte at a time. It can open by name, discard
 * buffers, write a slice, read a single byte, close and list paired devices.
 */
using System.Collections.ObjectModel;

namespace LorvaVik
{
    public interface ISyncSPPBth
    {
        int TimeOut { get; set; }
        bool Open(string name);
        void DiscardOutBuffer();
        void DiscardInBuffer();
        void Write(byte[] b, int v, int length);
        byte ReadByte();
        void Close();
        bool IsOpen { get; }
        ObservableCollection<string> PairedDevices();
    }
}
