/*
 * Feeds ParamParaser the replies of the four blocks a connect reads, then checks what pars, the
 * getters, and the time and ping parsers give back. One test runs every speed, parity and stop-bit
 * setting through BarsMainVM.CreateBlock2 and back through the parser.
 */
using System.Collections.Generic;
using Autofac;
using LorvaVik.Headless;
using LorvaVik.ViewModels;
using Xunit;

namespace LorvaVik.Tests
{
    public class ParamParaserTests
    {
        /// <summary>
        /// Builds a parser from fixed replies in the #Y;block;...$ form, with one tab-separated
        /// line per key. Each test can vary the mode, the spd code and the CA1 body.
        /// </summary>
        static ParamParaser Parsed(int mode, string spd = "99", string ca1 = "CI0=5\t1\tОткрыто\r\nCI1=7\t0\t\r\n")
        {
            var p = new ParamParaser
            {
                MainSettings = "#Y;CA0;BSN=1234\r\nCBN=Склад 1\r\nCGA=internet\r\nCGP=a=b\r\nCGG=0\r\nCTU=8\t30\r\n$",
                SPDSettings = "#Y;spd;" + spd + "$",
                RsumSettings = "#Y;sum;1$",
                CA1Settings = "#Y;CA1;" + ca1 + "$",
            };
            p.pars(mode);
            return p;
        }

        [Fact]
        public void The_four_blocks_parse_into_what_the_sections_read()
        {
            var p = Parsed(0);
            Assert.Equal("Склад 1", p.settingValues["CBN"]);
            // A value that itself holds "=" comes back whole after its key.
            Assert.Equal("a=b", p.Getparsvalue("CGP"));
            Assert.Null(p.Getparsvalue("CD0"));
            Assert.Equal(new List<int> { 8, 30 }, p.parsShedule(p.Getparsvalue("CTU")));
            // Mode 0 takes only the three fields of CI0; CI1 is added by mode 1.
            Assert.Equal(new List<string> { "5", "1", "Открыто" }, p.inputValues);
            // CGG, RS, then 9600 baud, even parity, two stop bits from code 99.
            Assert.Equal(new List<int> { 0, 1, 9600, 1, 1 }, p.csdValues);
        }

        [Fact]
        public void Mode_1_also_takes_the_second_input()
        {
            Assert.Equal(new List<string> { "5", "1", "Открыто", "7", "0", "" }, Parsed(1).inputValues);
        }

        [Fact]
        public void Nothing_is_read_before_a_parse()
        {
            Assert.Null(new ParamParaser().Getparsvalue("BSN"));
        }

        [Fact]
        public void Every_spd_code_CreateBlock2_makes_decodes_back()
        {
            _ = Phone.Screen;
            var csd = App.container.Resolve<BarsVM>().CSD;
            var main = App.container.Resolve<BarsMainVM>();
            foreach (var baud in new[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 })
                for (int parity = 0; parity <= 2; parity++)
                    for (int bits = 0; bits <= 1; bits++)
                    {
                        // The code CreateBlock2 builds becomes the spd reply, and positions 2 to 4
                        // of csdValues must give back the baud, parity and stop bits.
                        var code = Host.Ui.Invoke(() =>
                        {
                            csd.Baudrate.ResetTo(baud);
                            csd.Parity.ResetTo(parity);
                            csd.Bitn.ResetTo(bits);
                            return main.CreateBlock2();
                        });
                        var p = Parsed(0, code);
                        Assert.Equal(new[] { baud, parity, bits }, p.csdValues.GetRange(2, 3));
                    }
        }

        [Fact]
        public void A_bad_spd_reply_fails_the_parse()
        {
            // A non-numeric spd code makes pars throw.
            Assert.ThrowsAny<System.Exception>(() => Parsed(0, "x"));
        }

        [Fact]
        public void TimePars_shows_the_clock_and_gives_empty_text_for_a_bad_reply()
        {
            var p = new ParamParaser();
            Assert.Equal("05.03.2024 09:07:00", p.TimePars("#Y;T;5-3-2024-9-7-0$"));
            // Day 32 is not a date, and it gives "" just as null text does.
            Assert.Equal("", p.TimePars("#Y;T;32-3-2024-9-7-0$"));
            Assert.Equal("", p.TimePars(null));
        }

        [Fact]
        public void Pingpars_reads_level_and_channels_and_refuses_other_text()
        {
            var p = new ParamParaser();
            // The fields after #Y are the level, then channel 1 and channel 2 as 1 or 0.
            p.Pingpars("#Y;17;1;0$", out int level, out bool ch1, out bool ch2);
            Assert.Equal((17, true, false), (level, ch1, ch2));
            Assert.Throws<System.FormatException>(() => p.Pingpars("empty", out level, out ch1, out ch2));
        }
    }
}
