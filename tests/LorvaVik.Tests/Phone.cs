using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using LorvaVik.Headless;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: LorvaVik.Tests.NoCrash]

namespace LorvaVik.Tests
{
    /// <summary>
    /// The one App of the test process, started through the host, driven with the screen's
    /// commands as a user would.
    /// </summary>
    public static class Phone
    {
        static readonly object gate = new object();

        public static Screen Screen
        {
            get
            {
                lock (gate)
                    if (Host.Screen == null)
                    {
                        // The host logs under the working folder; each run starts with none of an
                        // earlier run's files.
                        var logs = Path.Combine(Directory.GetCurrentDirectory(), "LOGS");
                        if (Directory.Exists(logs)) Directory.Delete(logs, true);
                        Host.Start(Host.DefaultControllers());
                    }
                return Host.Screen;
            }
        }

        public static string Do(string command) => Screen.Run(command);

        /// <summary>The number of the first touchable line that holds the text.</summary>
        public static int Number(string screen, string text)
        {
            return NumberOf(screen.Split('\n').First(l => l.Contains(text) && Regex.IsMatch(l, @"\[\d+\]")));
        }

        /// <summary>The touchable line after the one that holds the text (a field after its name).</summary>
        public static int NumberAfter(string screen, string text)
        {
            var lines = screen.Split('\n');
            int i = Array.FindIndex(lines, l => l.Contains(text));
            return NumberOf(lines.Skip(i + 1).First(l => Regex.IsMatch(l, @"\[\d+\]")));
        }

        /// <summary>Shows the screen until it satisfies the condition.</summary>
        public static string WaitFor(Func<string, bool> condition, int seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var screen = Screen.Render();
                if (condition(screen)) return screen;
                if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("The screen did not come:\n" + screen);
                Thread.Sleep(250);
            }
        }

        public static string WaitFor(string text, int seconds = 60) => WaitFor(s => s.Contains(text), seconds);

        /// <summary>Back to the finder tab, disconnected, with no dialog open.</summary>
        public static string Home()
        {
            var screen = WaitFor(s => !s.Contains("Loading:"), 90);
            if (screen.Contains("Question:")) screen = Do("no");
            if (!screen.Contains("Tabs: (0) Настройки*")) screen = Do("tab 0");
            if (screen.Contains("<arrow3.png>"))
            {
                Do("back");
                Do("yes");
            }
            // The disconnect ends when BRM and then the close have gone through the queue.
            return WaitFor(s => s.Contains("ПОДКЛЮЧЕННЫЕ УСТРОЙСТВА") && !s.Contains("Question:") && !Host.Link.IsOpen);
        }

        /// <summary>The number of the list row that holds the text.</summary>
        public static int Row(string screen, string text)
        {
            var lines = screen.Split('\n');
            int i = Array.FindIndex(lines, l => l.Contains(text));
            return NumberOf(lines.Take(i).Last(l => Regex.IsMatch(l, @"\[\d+\] row")));
        }

        static int NumberOf(string line) => int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);

        /// <summary>Taps the controller in the finder and waits until its settings are read.</summary>
        public static string Connect(Controller controller)
        {
            var screen = Home();
            Do("tap " + Row(screen, controller.Name));
            return WaitFor(s => s.Contains("Bars02_" + controller.Settings["BSN"]) && !s.Contains("Loading:"), 90);
        }

        /// <summary>
        /// The controller stops answering. The link waits 1 s for an answer instead of 5; a read
        /// that was running puts its 5 s back when it ends, so that is undone for a while.
        /// </summary>
        public static void BreakLink(Controller controller)
        {
            controller.Silent = true;
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 7)
            {
                if (Host.Link.TimeOut == 5000) Host.Link.TimeOut = 1000;
                Thread.Sleep(20);
            }
        }

        public static Controller ControllerOf(Variant variant) => (Screen != null ? Host.Controllers : null).First(c => c.Variant == variant && !c.Silent);
    }

    /// <summary>A test fails when the UI thread crashed while it ran.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class NoCrashAttribute : BeforeAfterTestAttribute
    {
        int before;

        public override void Before(MethodInfo methodUnderTest) => before = Host.Ui?.Crashes.Count ?? 0;

        public override void After(MethodInfo methodUnderTest)
        {
            var ui = Host.Ui;
            if (ui == null) return;
            // What is still queued on the UI thread belongs to this test too.
            SpinWait.SpinUntil(() => ui.IsIdle, 10000);
            lock (ui.Crashes)
                Assert.True(ui.Crashes.Count == before, "The UI thread crashed:\n" + string.Join("\n", ui.Crashes.Skip(before)));
        }
    }
}
