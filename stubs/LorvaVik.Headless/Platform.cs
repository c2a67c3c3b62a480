// Stand-in for the Forms platform of a phone (Xamarin.Forms.Platform.Android): one UI thread
// with its SynchronizationContext, and the platform services the shared code reaches through
// Device and DependencyService. No renderers: nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorvaVik.Headless
{
    /// <summary>
    /// The UI thread: runs posted work one item at a time. An exception that escapes an item is
    /// printed and kept in Crashes, as a phone would show a crash.
    /// </summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int busy;

        public List<Exception> Crashes { get; } = new List<Exception>();

        public UiThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>True when nothing is queued or running.</summary>
        public bool IsIdle => queue.Count == 0 && Volatile.Read(ref busy) == 0;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref busy, 1);
                try { callback(state); }
                catch (Exception e)
                {
                    lock (Crashes) Crashes.Add(e);
                    Console.WriteLine("CRASH on the UI thread: " + e);
                }
                finally { Interlocked.Exchange(ref busy, 0); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the function on the UI thread and returns its result.</summary>
        public T Invoke<T>(Func<T> f)
        {
            T result = default;
            Send(_ => result = f(), null);
            return result;
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        public PlatformServices(UiThread ui) { this.ui = ui; }

        public bool IsInvokeRequired => !ui.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Unspecified here; on Android the property reports Light or Dark from the system
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => ui.Post(__ =>
            {
                if (callback()) StartTimer(interval, callback);
            }, null));
        }

        public Ticker CreateTicker() => new HeadlessTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every NamedSize gives 14 here, while Android returns a different size for each one.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public string GetHash(string input) => input.GetHashCode().ToString("x8");
        /// <summary>
        /// Not an MD5 digest: this gives eight hex digits of string.GetHashCode, which .NET
        /// randomizes per process.
        /// </summary>
        public string GetMD5Hash(string input) => GetHash(input);
        /// <summary>
        /// Nothing is downloaded: every URI gives an empty stream.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        /// <summary>
        /// Throws, where Android hands out the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Only prints; Android opens the URI in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("Open " + uri);
        public void QuitApplication() { }
        /// <summary>
        /// Every view measures 100 by 20 whatever the constraints, where Android asks the native
        /// view for its size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        /// <summary>Animations end at once.</summary>
        class HeadlessTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept in memory as on a fresh install.</summary>
    class PropertiesStore : IDeserializer
    {
        IDictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    static class FormsPlatform
    {
        public static void Init(UiThread ui)
        {
            Device.PlatformServices = new PlatformServices(ui);
            Device.Info = new HeadlessDeviceInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
        }
    }
}
