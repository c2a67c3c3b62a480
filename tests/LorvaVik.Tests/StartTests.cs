/*
 * Covers start, the finder and connecting. The tests check the tabs after start, the listing and
 * refresh of paired controllers, the Bluetooth settings button, the sections each variant shows, a
 * controller that never answers, and the PostFinalizer property across sleep and resume.
 */
using System.Linq;
using LorvaVik.Headless;
using Xunit;

namespace LorvaVik.Tests
{
    /// <summary>Jobs 1-3: start, finder, connect.</summary>
    public class StartTests
    {
        [Fact]
        public void Start_shows_the_finder_and_the_log_tabs()
        {
            var screen = Phone.Home();
            Assert.Contains("(0) Настройки*", screen);
            Assert.Contains("(1) Журнал", screen);
        }

        [Fact]
        public void Finder_lists_the_paired_controllers_and_refresh_finds_a_new_one()
        {
            var screen = Phone.Home();
            Assert.All(Host.Controllers.Where(c => c.Name.StartsWith("BARS02_")), c => Assert.Contains(c.Name, screen));

            // The added controller stays off the rendered screen until the copy-list button is
            // tapped.
            Host.AddController(new Controller("BARS02_2001", Variant.mini, 2001));
            Assert.DoesNotContain("BARS02_2001", Phone.Screen.Render());
            screen = Phone.Do("tap " + Phone.Number(screen, "Скопировать список устройств"));
            Assert.Contains("BARS02_2001", screen);
        }

        [Fact]
        public void Finder_opens_the_Bluetooth_settings()
        {
            var output = new System.IO.StringWriter();
            var stdout = System.Console.Out;
            // The Bluetooth button is checked through its console line, so standard output is
            // captured for the tap and restored in finally.
            System.Console.SetOut(output);
            try { Phone.Do("tap " + Phone.Number(Phone.Home(), "Настройки Bluetooth")); }
            finally { System.Console.SetOut(stdout); }
            Assert.Contains("Bluetooth settings screen opened", output.ToString());
        }

        [Theory]
        [InlineData(Variant.mini, "Дискретный вход", "Приоритет")]
        [InlineData(Variant.R1, "Приоритет", "Дискретный вход 2")]
        [InlineData(Variant.AC, "Дискретный вход 2", "Приоритет")]
        public void Connect_reads_the_controller_and_shows_the_sections_of_its_variant(Variant variant, string shown, string notShown)
        {
            var controller = Phone.ControllerOf(variant);
            var screen = Phone.Connect(controller);
            Assert.Contains("Bars02_" + controller.Settings["BSN"], screen);
            Assert.Contains(shown, screen);
            Assert.DoesNotContain(notShown, screen);
            Assert.Contains("64 ", screen);
            // Connecting must have sent reads of the main, spd, sum, time and CA1 blocks, as well
            // as the ~~~###~~~ frame.
            Assert.All(new[] { "#R;CA0;$", "#R;spd;$", "#R;sum;$", "#R;T;$", "#R;CA1;$", "~~~###~~~" }, f => Assert.Contains(f, controller.Received));
        }

        [Fact]
        public void A_controller_that_gives_no_answer_gives_the_alert_and_the_finder_again()
        {
            // The silent controller never answers, so connecting gives the alert; after "yes" the
            // finder lists it again.
            var silent = new Controller("BARS02_3001", Variant.mini, 3001) { Silent = true };
            Host.AddController(silent);
            var screen = Phone.Home();
            screen = Phone.Do("tap " + Phone.Number(screen, "Скопировать список устройств"));
            // The silent controller was added after the finder's list was filled, so the list is
            // refreshed before its row is tapped.
            Phone.Do("tap " + Phone.Row(screen, silent.Name));
            Phone.WaitFor("Подключение не выполнено или в процессе возникли ошибки.", 30);
            screen = Phone.Do("yes");
            screen = Phone.WaitFor(s => s.Contains("ПОДКЛЮЧЕННЫЕ УСТРОЙСТВА") && !s.Contains("Loading:"), 30);
            Assert.Contains(silent.Name, screen);
        }

        [Fact]
        public void Sleep_and_resume_keep_the_PostFinalizer_property()
        {
            Phone.Home();
            // PostFinalizer is false while running, true after SendSleep, and false again after
            // SendResume; Settle is called before each read.
            Assert.Equal(false, App.Current.Properties["PostFinalizer"]);
            Host.Ui.Invoke(() => { App.Current.SendSleep(); return 0; });
            Phone.Screen.Settle();
            Assert.Equal(true, App.Current.Properties["PostFinalizer"]);
            Host.Ui.Invoke(() => { App.Current.SendResume(); return 0; });
            Phone.Screen.Settle();
            Assert.Equal(false, App.Current.Properties["PostFinalizer"]);
        }
    }
}
