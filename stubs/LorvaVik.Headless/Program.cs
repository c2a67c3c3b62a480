// The start on this machine: sets up the phone's part (see the other files here), then creates
// the real App and starts it as MainActivity does, and hands the console to the screen.
//   dotnet run --project stubs/LorvaVik.Headless [-- NAME:VARIANT ...]   (VARIANT: mini, R1, AC)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorvaVik.Models.bluetooth;
using Xamarin.Forms;

namespace LorvaVik.Headless
{
    public static class Host
    {
        public static UiThread Ui { get; private set; }
        public static List<Controller> Controllers { get; } = new List<Controller>();
        public static SerialLink Link { get; private set; }
        public static Bluez Bluez { get; private set; }
        public static App App { get; private set; }
        public static Screen Screen { get; private set; }

        /// <summary>One controller of each variant, named with the prefix the finder lists.</summary>
        public static IEnumerable<Controller> DefaultControllers() => new[]
        {
            new Controller("BARS02_1001", Variant.mini, 1001),
            new Controller("BARS02_1002", Variant.R1, 1002),
            new Controller("BARS02_1003", Variant.AC, 1003),
        };

        /// <summary>NAME:VARIANT arguments; the serial number is the digits of the name.</summary>
        public static IEnumerable<Controller> Parse(string[] args) => args.Select((a, i) =>
        {
            var parts = a.Split(':');
            var digits = new string(parts[0].Where(char.IsDigit).ToArray());
            return new Controller(parts[0], parts.Length > 1 ? Enum.Parse<Variant>(parts[1], true) : Variant.mini,
                digits.Length > 0 ? int.Parse(digits) : i + 1);
        });

        public static void AddController(Controller c)
        {
            lock (Controllers) Controllers.Add(c);
        }

        public static void Start(IEnumerable<Controller> controllers)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            foreach (var c in controllers) AddController(c);
            Bluez = new Bluez(Controllers);
            Bluez.Start();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Bluez.Dispose();

            Ui = new UiThread();
            FormsPlatform.Init(Ui);
            Link = new SerialLink(Controllers);
            DependencyService.RegisterSingleton<ISyncSPPBth>(Link);
            DependencyService.RegisterSingleton<IBLTFinder>(Link);
            DependencyService.RegisterSingleton<IFileHelper>(new FileHelper());

            Ui.Send(_ =>
            {
                App = new App();
                App.SendStart();
                App.MainPage.SendAppearing();
            }, null);
            Screen = new Screen(Ui, App);
            Screen.Settle();
        }

        public static int Main(string[] args)
        {
            Start(args.Length > 0 ? Parse(args) : DefaultControllers());
            Console.WriteLine(Screen.Help);
            Console.Write(Screen.Render());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var output = Screen.Run(line);
                if (output == null) break;
                Console.Write(output);
            }
            Bluez.Dispose();
            return 0;
        }
    }
}
