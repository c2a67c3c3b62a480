// Stand-in for the phone's Bluetooth stack: a private D-Bus daemon and a small org.bluez on it
// that reports each simulated controller as a paired device, so that InTheHand's real Linux
// backend (BluetoothClient.PairedDevices) finds them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tmds.DBus;

namespace LorvaVik.Headless
{
    [DBusInterface("org.freedesktop.DBus.ObjectManager")]
    public interface IBluezObjectManager : IDBusObject
    {
        Task<IDictionary<ObjectPath, IDictionary<string, IDictionary<string, object>>>> GetManagedObjectsAsync();
    }

    [DBusInterface("org.bluez.Adapter1")]
    public interface IBluezAdapter : IDBusObject
    {
        Task<IDictionary<string, object>> GetAllAsync();
        Task<object> GetAsync(string prop);
    }

    [DBusInterface("org.bluez.Device1")]
    public interface IBluezDevice : IDBusObject
    {
        Task<IDictionary<string, object>> GetAllAsync();
        Task<object> GetAsync(string prop);
    }

    public sealed class Bluez : IDisposable
    {
        const string AdapterPath = "/org/bluez/hci0";
        readonly IList<Controller> controllers;
        readonly HashSet<string> registered = new HashSet<string>();
        Connection connection;
        Process daemon;
        string dir;

        public Bluez(IList<Controller> controllers) { this.controllers = controllers; }

        /// <summary>Starts the daemon and serves org.bluez on it; the app's stack then reads it.</summary>
        public void Start()
        {
            dir = Path.Combine(Path.GetTempPath(), "lorvavik-bus-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            string socket = Path.Combine(dir, "bus");
            string address = "unix:path=" + socket;
            // The daemon is ended with this process however it ends: a shell waits on it.
            daemon = Process.Start(new ProcessStartInfo("sh", new[] { "-c",
                $"dbus-daemon --session --nofork --address={address} 2>/dev/null & d=$!; " +
                $"while kill -0 {Environment.ProcessId} 2>/dev/null; do sleep 1; done; kill $d" }));
            for (int i = 0; i < 100 && !File.Exists(socket); i++) System.Threading.Thread.Sleep(50);
            Environment.SetEnvironmentVariable("DBUS_SYSTEM_BUS_ADDRESS", address);
            connection = new Connection(new ClientConnectionOptions(address) { RunContinuationsAsynchronously = true });
            connection.ConnectAsync().Wait();
            connection.RegisterObjectAsync(new ObjectManager(this)).Wait();
            connection.RegisterObjectAsync(new Adapter()).Wait();
            Refresh();
            connection.RegisterServiceAsync("org.bluez").Wait();
        }

        /// <summary>Registers a device object for each controller not served yet.</summary>
        public void Refresh()
        {
            foreach (var c in Snapshot())
                if (registered.Add(c.Name))
                    connection.RegisterObjectAsync(new Device(c, Address(c), DevicePath(c))).Wait();
        }

        List<Controller> Snapshot() { lock (controllers) return controllers.ToList(); }

        ObjectPath DevicePath(Controller c) => new ObjectPath($"{AdapterPath}/dev_{Address(c).Replace(':', '_')}");

        string Address(Controller c) => "00:11:22:33:44:" + (Snapshot().IndexOf(c) + 1).ToString("X2");

        public void Dispose()
        {
            connection?.Dispose();
            if (daemon != null)
            {
                try { daemon.Kill(entireProcessTree: true); } catch (InvalidOperationException) { }
                daemon = null;
            }
            if (dir != null) try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        class ObjectManager : IBluezObjectManager
        {
            readonly Bluez bluez;
            public ObjectManager(Bluez bluez) { this.bluez = bluez; }
            public ObjectPath ObjectPath => new ObjectPath("/");

            public Task<IDictionary<ObjectPath, IDictionary<string, IDictionary<string, object>>>> GetManagedObjectsAsync()
            {
                // Real BlueZ also signals InterfacesAdded when a device appears. This
                // ObjectManager has no signals, so a controller added later is seen only on the
                // next call here, which runs Refresh first.
                bluez.Refresh();
                var objects = new Dictionary<ObjectPath, IDictionary<string, IDictionary<string, object>>>
                {
                    [new ObjectPath(AdapterPath)] = new Dictionary<string, IDictionary<string, object>> { ["org.bluez.Adapter1"] = Adapter.Properties },
                };
                foreach (var c in bluez.Snapshot())
                    objects[bluez.DevicePath(c)] = new Dictionary<string, IDictionary<string, object>> { ["org.bluez.Device1"] = Device.PropertiesOf(c, bluez.Address(c)) };
                return Task.FromResult<IDictionary<ObjectPath, IDictionary<string, IDictionary<string, object>>>>(objects);
            }
        }

        class Adapter : IBluezAdapter
        {
            /// <summary>
            /// These values are fixed, with Powered always true, whereas BlueZ reports the
            /// adapter's real state.
            /// </summary>
            public static IDictionary<string, object> Properties => new Dictionary<string, object>
            {
                ["Name"] = "phone", ["Address"] = "00:11:22:33:44:00", ["UUIDs"] = new[] { "00001101-0000-1000-8000-00805f9b34fb" },
                ["Powered"] = true,
            };
            public ObjectPath ObjectPath => new ObjectPath(AdapterPath);
            public Task<IDictionary<string, object>> GetAllAsync() => Task.FromResult(Properties);
            public Task<object> GetAsync(string prop) => Task.FromResult(Properties[prop]);
        }

        class Device : IBluezDevice
        {
            readonly Controller controller;
            readonly string address;
            public Device(Controller controller, string address, ObjectPath path)
            {
                this.controller = controller; this.address = address; ObjectPath = path;
            }
            public ObjectPath ObjectPath { get; }

            /// <summary>
            /// Every controller shows as Paired true and Connected false, whereas BlueZ gives each
            /// device's actual state. The address comes from the controller's place in the list, so
            /// the first one gets 00:11:22:33:44:01.
            /// </summary>
            public static IDictionary<string, object> PropertiesOf(Controller c, string address) => new Dictionary<string, object>
            {
                ["Name"] = c.Name, ["Alias"] = c.Name, ["Address"] = address, ["Connected"] = false, ["Paired"] = true,
                ["UUIDs"] = new[] { "00001101-0000-1000-8000-00805f9b34fb" },
            };

            public Task<IDictionary<string, object>> GetAllAsync() => Task.FromResult(PropertiesOf(controller, address));
            public Task<object> GetAsync(string prop) => Task.FromResult(PropertiesOf(controller, address)[prop]);
        }
    }
}
