// Stand-in for the Android head's Bluetooth services (Droid/BLTFinder.cs, Droid/FileHelper.cs):
// an in-process serial link to the simulated controllers, the log folder under the working
// directory, and a Bluetooth settings screen that is only announced.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using InTheHand.Net.Sockets;
using LorvaVik.Models.bluetooth;

namespace LorvaVik.Headless
{
    public class SerialLink : ISyncSPPBth, IBLTFinder
    {
        readonly IList<Controller> controllers;
        readonly Queue<byte> input = new Queue<byte>();
        Controller connected;

        public SerialLink(IList<Controller> controllers)
        {
            this.controllers = controllers;
            TimeOut = 5000;
        }

        public int TimeOut { get; set; }
        public bool IsOpen => connected != null;

        /// <summary>Opens the link to the first controller whose name holds the text, case ignored.</summary>
        public bool Open(string name)
        {
            Controller found;
            lock (controllers) found = controllers.FirstOrDefault(c => c.Name.ToUpper().IndexOf(name.ToUpper()) >= 0);
            if (found == null) return false;
            lock (input) { input.Clear(); connected = found; }
            return true;
        }

        public void Close()
        {
            lock (input) { connected = null; input.Clear(); Monitor.PulseAll(input); }
        }

        public void Write(byte[] b, int v, int length)
        {
            var to = connected ?? throw new InvalidOperationException("The link is closed.");
            var answer = to.Receive(b.Skip(v).Take(length).ToArray());
            lock (input)
            {
                foreach (var x in answer) input.Enqueue(x);
                Monitor.PulseAll(input);
            }
        }

        /// <summary>Waits at most TimeOut ms for a byte.</summary>
        public byte ReadByte()
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(TimeOut);
            lock (input)
            {
                while (true)
                {
                    if (connected == null) throw new InvalidOperationException("The link is closed.");
                    if (input.Count > 0) return input.Dequeue();
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) throw new TimeoutException();
                    Monitor.Wait(input, left);
                }
            }
        }

        public void DiscardInBuffer() { lock (input) input.Clear(); }
        public void DiscardOutBuffer() { }

        public ObservableCollection<string> PairedDevices()
        {
            lock (controllers) return new ObservableCollection<string>(controllers.Select(c => c.Name));
        }

        public List<BluetoothDeviceInfo> GetBLTDevList() => new BluetoothClient().PairedDevices.ToList();

        public void OpenSettings() => Console.WriteLine("[phone] The Bluetooth settings screen opened.");
    }

    /// <summary>
    /// The log folder, with the rules of Droid/FileHelper.cs.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        public string GetDocumentPath()
        {
            string dir = Path.Combine(Directory.GetCurrentDirectory(), "LOGS") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        public bool ClearDoc(string Path)
        {
            if (!File.Exists(Path)) return false;
            try
            {
                File.Delete(Path);
                App.logger.Info("Файл удалён");
                return true;
            }
            catch (Exception e)
            {
                App.logger.Error(e, " Ошибка удаления файла ");
                return false;
            }
        }

        public bool ClearDir()
        {
            string dir = GetDocumentPath();
            bool res = true;
            foreach (string file in Directory.EnumerateFiles(dir))
            {
                try { File.Delete(file); }
                catch (Exception e) { App.logger.Error(e, " Ошибка удаления файла "); res = false; }
            }
            return res;
        }
    }
}
