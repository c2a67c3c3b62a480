/*
 * Drives the connected settings screen through Phone commands, as a user would. Each test connects
 * to a simulated controller of one variant, opens sections by their list row, types or picks
 * values, and then checks the rendered screen and the frames the controller received. All tests
 * share one App, so any test that silences a controller or shortens the link timeout restores both
 * in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using LorvaVik.Headless;
using Xunit;

namespace LorvaVik.Tests
{
    /// <summary>Jobs 4-10, each from its tap to its result.</summary>
    public class JobsTests
    {
        /// <summary>
        /// Phone.Row takes the last row marker above the line holding the section name, and the
        /// page rendered after the tap is returned.
        /// </summary>
        static string Open(string screen, string section) => Phone.Do("tap " + Phone.Row(screen, section));

        [Fact]
        public void Sections_show_the_values_read_and_mark_edits_and_errors()
        {
            var controller = Phone.ControllerOf(Variant.AC);
            // These values are set on the controller before connecting, so the pages must show
            // what the connect read.
            controller.Settings["CGA"] = "apn.test";
            controller.Settings["CTT"] = "75";
            var list = Phone.Connect(controller);
            foreach (var section in new[] { "Идентификация", "Канал 1", "Канал 2", "Расписание", "Управление SMS", "Дискретный вход 1", "Дискретный вход 2", "Последовательный порт (CSD)", "Дата и время" })
            {
                Assert.Contains("Title: " + section, Open(list, section));
                Phone.Do("back");
            }
            Assert.Contains("entry \"apn.test\"", Open(list, "Точка доступа APN"));
            Phone.Do("back");

            var page = Open(list, "Таймеры");
            Assert.Contains("entry \"75\"", page);
            // NumberAfter gives the first touchable line after the field's name, which is its
            // entry. Since 90 differs from the 75 that was read, the page shows the image this
            // test takes as the edit mark.
            page = Phone.Do("set " + Phone.NumberAfter(page, "Тайм-аут") + " 90");
            Assert.Contains("<ApplicationInsights_200x1_0.png>", page);

            page = Phone.Do("back");
            // The same image is on the list after back, so an edit inside a section shows up at
            // list level.
            Assert.Contains("<ApplicationInsights_200x1_0.png>", page);
            page = Open(page, "Канал 1");
            // The first part 300 is out of range, and the next address has five parts; both get
            // the same message.
            page = Phone.Do("set " + Phone.NumberAfter(page, "IP адрес:") + " 300.1.1.1");
            Assert.Contains("Не верный IP адрес.", page);
            page = Phone.Do("set " + Phone.NumberAfter(page, "IP адрес:") + " 10.1.2.3.4");
            Assert.Contains("Не верный IP адрес.", page);
            page = Phone.Do("set " + Phone.NumberAfter(page, "Порт:") + " 70000");
            Assert.Contains("Мин 10; Макс 65535.", page);
            page = Phone.Do("back");
            // Splitting at "row:" confines the error image check to the Канал 1 row.
            Assert.Contains("<Error1.png>", page.Split("row:").First(r => r.Contains("Канал 1")));
        }

        [Fact]
        public void Reread_brings_back_the_controllers_values_and_is_refused_without_a_connection()
        {
            var controller = Phone.ControllerOf(Variant.mini);
            var list = Phone.Connect(controller);
            var page = Open(list, "Таймеры");
            // The edited 99 is never written, so after the reread the page must show the
            // controller's own CTT again.
            Phone.Do("set " + Phone.NumberAfter(page, "Тайм-аут") + " 99");
            list = Phone.Do("back");

            Phone.Do("tap " + Phone.Number(list, "Считать"));
            Assert.Contains("Произвести повторное чтение настроек?", Phone.Screen.Render());
            Phone.Do("yes");
            list = Phone.WaitFor(s => !s.Contains("Loading:") && !s.Contains("<ApplicationInsights_200x1_0.png>"));
            Assert.Contains("entry \"" + controller.Settings["CTT"] + "\"", Open(list, "Таймеры"));
            Phone.Do("back");

            // The link breaks: the next poll fails and the screen takes the connection as lost.
            Phone.BreakLink(controller);
            try
            {
                // The device name turns red only after a poll has failed; a read asked for then
                // gets the no-connection message.
                list = Phone.WaitFor(s => s.Contains("Bars02_" + controller.Settings["BSN"] + " {Red}"), 60);
                Phone.Do("tap " + Phone.Number(list, "Считать"));
                Phone.Do("yes");
                Assert.Contains("Подключение отсутствует. Запрос отклонён.", Phone.Screen.Render());
                Phone.Do("yes");
            }
            finally
            {
                // Restores the answering controller and the 5000 ms timeout that BreakLink
                // changed, because later tests use both.
                controller.Silent = false;
                Host.Link.TimeOut = 5000;
            }
        }

        [Fact]
        public void Write_is_refused_with_errors_then_sends_the_four_blocks_and_reads_them_back()
        {
            var controller = Phone.ControllerOf(Variant.R1);
            var list = Phone.Connect(controller);
            var page = Open(list, "Канал 2");
            page = Phone.Do("set " + Phone.NumberAfter(page, "IP адрес:") + " 300.1.1.1");
            list = Phone.Do("back");
            Phone.Do("tap " + Phone.Number(list, "Записать"));
            // A field in error makes the write tap show the error message instead of the write
            // question.
            Assert.Contains("Настройки содержат ошибки.", Phone.Screen.Render());
            Phone.Do("yes");

            page = Open(list, "Канал 2");
            page = Phone.Do("set " + Phone.NumberAfter(page, "IP адрес:") + " 10.1.2.3");
            Phone.Do("set " + Phone.NumberAfter(page, "Порт:") + " 3001");
            Phone.Do("back");
            page = Open(list, "Последовательный порт (CSD)");
            Phone.Do("pick " + Phone.NumberAfter(page, "Скорость") + " 6");
            Phone.Do("pick " + Phone.NumberAfter(page, "Проверка") + " 2");
            list = Phone.Do("back");

            // With Received cleared, every frame checked below was sent by this write.
            controller.Received.Clear();
            Phone.Do("tap " + Phone.Number(list, "Записать"));
            Assert.Contains("Записать настройки прибора?", Phone.Screen.Render());
            Phone.Do("yes");
            // The write ends with a read of the main block, so the wait also needs that request in
            // Received.
            list = Phone.WaitFor(s => !s.Contains("Loading:") && !s.Contains("<ApplicationInsights_200x1_0.png>") && controller.Received.Contains("#R;CA0;$"));
            Assert.Equal(("10.1.2.3", "3001"), (controller.Settings["CSI2"], controller.Settings["CSP1"]));
            // The picked speed index 6 is expected as the Spd text 54, which is the index plus 48.
            Assert.Equal((6 + 48).ToString(), controller.Spd);
            Assert.Contains(controller.Received, f => f.StartsWith("#W;CA1;CI0="));
            Assert.Contains("entry \"10.1.2.3\"", Open(list, "Канал 2"));
            Phone.Do("back");
        }

        [Fact]
        public void Write_checks_the_second_input_and_a_disconnect_resets_it()
        {
            var page = Open(Phone.Connect(Phone.ControllerOf(Variant.AC)), "Дискретный вход 2");
            // "Тревога" alone fails the SMS text format check of the second input.
            page = Phone.Do("set " + Phone.NumberAfter(page, "Текст SMS") + " Тревога");
            Assert.Contains("Не корректный формат.", page);
            var list = Phone.Do("back");
            Phone.Do("tap " + Phone.Number(list, "Записать"));
            Assert.Contains("Настройки содержат ошибки.", Phone.Screen.Render());
            Phone.Do("yes");

            // A variant without the second input writes once the disconnect has reset it.
            list = Phone.Connect(Phone.ControllerOf(Variant.mini));
            Phone.Do("tap " + Phone.Number(list, "Записать"));
            Assert.Contains("Записать настройки прибора?", Phone.Screen.Render());
            Phone.Do("no");
        }

        [Fact]
        public void DateTime_reads_the_controllers_clock_and_sets_it_to_the_phones()
        {
            var controller = Phone.ControllerOf(Variant.mini);
            // A clock 400 days behind shows a date different from today's, so the sync below is
            // visible.
            controller.ClockOffset = TimeSpan.FromDays(-400);
            var page = Open(Phone.Connect(controller), "Дата и время");
            Phone.Do("tap " + Phone.Number(page, "Запрос времени"));
            // The buttons come back once the request has closed its dialog.
            Phone.WaitFor(s => s.Contains(controller.Clock.ToString("dd.MM.yyyy")) && !s.Contains("Loading:") && !s.Contains("(not enabled)"));

            Phone.Do("tap " + Phone.Number(page, "Синхронизация времени"));
            page = Phone.WaitFor(s => s.Contains(DateTime.Now.ToString("dd.MM.yyyy")) && !s.Contains("Loading:"));
            // The offset must end between five seconds behind and one second ahead of the phone's
            // time.
            Assert.InRange(controller.ClockOffset.TotalSeconds, -5, 1);
            Phone.Do("back");
        }

        [Fact]
        public void Polling_follows_the_signal_level_and_the_channels()
        {
            var controller = Phone.ControllerOf(Variant.R1);
            Phone.Connect(controller);
            // Waits for the reading shown after connect, so that the changes below are seen by a
            // later poll.
            Phone.WaitFor("  64 {");
            controller.SignalLevel = 5;
            controller.Channel1 = false;
            controller.Channel2 = true;
            try
            {
                // Along with the 16 reading, the antenna image changes and the Earth image moves
                // from the Канал 1 row to the Канал 2 row.
                var list = Phone.WaitFor(s => s.Contains("  16 {"), 30);
                Assert.Contains("<antena_R.png>", list);
                var rows = list.Split("row:");
                Assert.DoesNotContain("<Earth.png>", rows.First(r => r.Contains("Канал 1")));
                Assert.Contains("<Earth.png>", rows.First(r => r.Contains("Канал 2")));
            }
            finally
            {
                // Restores level 20, channel 1 on and channel 2 off, which the connect test's "64"
                // check relies on.
                controller.SignalLevel = 20;
                controller.Channel1 = true;
                controller.Channel2 = false;
            }
        }

        [Fact]
        public void Disconnect_asks_then_sends_BRM_closes_and_shows_the_finder()
        {
            var controller = Phone.ControllerOf(Variant.AC);
            var list = Phone.Connect(controller);
            // The back arrow asks whether to leave the settings; "no" keeps the connected page.
            Assert.Contains("Выйти из режима работы с настройками?", Phone.Do("tap " + Phone.Number(list, "<arrow3.png>")));
            Assert.Contains("Bars02_", Phone.Do("no"));

            controller.Received.Clear();
            // Back asks the same question, and "yes" disconnects. BRM is looked for only once the
            // finder shows and the link is closed.
            Phone.Do("back");
            Phone.Do("yes");
            Phone.WaitFor(s => s.Contains("ПОДКЛЮЧЕННЫЕ УСТРОЙСТВА") && !Host.Link.IsOpen);
            Assert.Contains("~~~BRM~~~", controller.Received);
        }

        [Fact]
        public void A_controller_that_stops_answering_during_a_read_gives_the_alert_and_the_finder()
        {
            var controller = Phone.ControllerOf(Variant.mini);
            var list = Phone.Connect(controller);
            // BreakLink holds the answer time at one second, so the read requested next fails
            // within the 120 s wait.
            Phone.BreakLink(controller);
            try
            {
                Phone.Do("tap " + Phone.Number(list, "Считать"));
                Phone.Do("yes");
                Phone.WaitFor("Подключение не выполнено или в процессе возникли ошибки.", 120);
                Phone.Do("yes");
                Phone.WaitFor(s => s.Contains("ПОДКЛЮЧЕННЫЕ УСТРОЙСТВА") && !Host.Link.IsOpen);
            }
            finally
            {
                controller.Silent = false;
                Host.Link.TimeOut = 5000;
            }
        }

        [Fact]
        public void Log_tab_shows_coloured_entries_clears_them_and_deletes_the_files()
        {
            Phone.Home();
            App.logger.Warn("тест-предупреждение");
            App.logger.Error("тест-ошибка");
            Phone.Do("tab 1");
            // Splitting at "] row" makes each row start right after its marker, so StartsWith
            // checks the colour given for a warning and for an error.
            var rows = Phone.WaitFor("тест-ошибка").Split("] row");
            Assert.StartsWith(" {LightPink}:", rows.First(r => r.Contains("тест-предупреждение")));
            Assert.StartsWith(" {LightCoral}:", rows.First(r => r.Contains("тест-ошибка")));

            // LogFlush writes pending entries so the current CSV file can be read; its first line
            // is the header.
            App.LogFlush();
            Assert.StartsWith("level;time;message", File.ReadLines(App.CurrentFile).First());
            Assert.Contains("тест-ошибка", File.ReadAllText(App.CurrentFile));
            // An older-dated file beside the current one lets the two delete buttons be told
            // apart.
            var older = Path.Combine(Path.GetDirectoryName(App.CurrentFile), "01012020.log.csv");
            File.WriteAllText(older, "old");

            var screen = Phone.Do("tap " + Phone.Number(Phone.Screen.Render(), "Очистить"));
            screen = Phone.Do("yes");
            Assert.DoesNotContain("тест-ошибка", screen);

            // The current file is deleted; the next entry ("Файл удалён") starts it anew.
            Phone.Do("tap " + Phone.Number(screen, "Удалить файл журнала"));
            Phone.Do("yes");
            App.LogFlush();
            Assert.DoesNotContain("тест-ошибка", File.ReadAllText(App.CurrentFile));
            // Deleting the current log file leaves the older file in place.
            Assert.True(File.Exists(older));

            Phone.Do("tap " + Phone.Number(screen, "Удалить все файлы"));
            Phone.Do("yes");
            // Deleting all files removes the older file too; tab 0 then returns to the finder for
            // the next test.
            Assert.False(File.Exists(older));
            Phone.Do("tab 0");
        }
    }
}
