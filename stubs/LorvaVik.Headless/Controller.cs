// Stand-in for the GSM/GPRS controller (a device): answers the frames that Protocol sends over
// the serial link, as the wire format in shared/PLAN.md says, and keeps its settings and clock in
// memory, so that a write is seen by the next read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LorvaVik.Headless
{
    public enum Variant { mini, R1, AC }

    public class Controller
    {
        static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);

        public Controller(string name, Variant variant, int serial)
        {
            Name = name;
            Variant = variant;
            Settings = new Dictionary<string, string>
            {
                ["BSN"] = serial.ToString(), ["CSV"] = "1.0", ["CHV"] = "1.0", ["CCRC"] = "0000", ["BSI"] = "",
                ["CBN"] = "Тест БАРС", ["CGA"] = "internet.beeline.ru", ["CGP"] = "beeline",
                ["CSI0"] = "203.0.113.10", ["CSI1"] = "0.0.0.0", ["CSI2"] = "203.0.113.10", ["CSI3"] = "0.0.0.0",
                ["CSP0"] = "2780", ["CSP1"] = "2780", ["BCH0"] = "0", ["BCH1"] = "0", ["CD0"] = "", ["CD1"] = "",
                ["CTC0"] = "200", ["CTC1"] = "200", ["CTW"] = "1", ["CTT"] = "60", ["CTU"] = "0\t0", ["CTD"] = "0\t0",
                ["CGG"] = "1", ["CBR"] = "0", ["BTO"] = "0", ["CTM"] = "0", ["BPP"] = "0",
            };
        }

        public string Name { get; }
        public Variant Variant { get; }
        /// <summary>The CA0 block, KEY=value.</summary>
        public Dictionary<string, string> Settings { get; }
        public string Spd { get; set; } = "3";
        public string Sum { get; set; } = "1";
        public string Inputs { get; set; } = "CI0=0\t0\t\r\nCI1=0\t0\t\r\n";
        /// <summary>How far the controller's clock is from this machine's.</summary>
        public TimeSpan ClockOffset { get; set; } = TimeSpan.FromHours(-3);
        public DateTime Clock => DateTime.Now + ClockOffset;
        public int SignalLevel { get; set; } = 20;
        public bool Channel1 { get; set; } = true;
        public bool Channel2 { get; set; }
        /// <summary>A silent controller answers nothing, as one out of reach.</summary>
        public bool Silent { get; set; }
        /// <summary>Every frame received, in order; a test may read it while the link adds to it.</summary>
        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        /// <summary>The identity the handshake answers, with the variant's model string.</summary>
        public string Identity => "SIMCOM SPP " + (Variant == Variant.R1 ? "BARS-2020R1" : Variant == Variant.AC ? "BARS-2020AC" : "BARS-2020");

        /// <summary>Takes one frame and gives the bytes of the answer (none for no answer).</summary>
        public byte[] Receive(byte[] frame)
        {
            string text = Cp1251.GetString(frame);
            Received.Enqueue(text);
            string answer = null;
            if (!Silent)
            {
                try { answer = Answer(text); }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { answer = "#N;$"; }
            }
            return answer == null ? new byte[0] : Cp1251.GetBytes(answer);
        }

        string Answer(string frame)
        {
            if (frame == "SIMCOMSPPFORAPP") return Identity;
            if (frame == "~~~###~~~") return $"#Y;{SignalLevel};{(Channel1 ? 1 : 0)};{(Channel2 ? 1 : 0)}$";
            if (frame == "~~~BRM~~~") return null;
            if (!frame.EndsWith("$") || frame.Length < 6) return "#N;$";
            var parts = frame.Substring(0, frame.Length - 1).Split(new[] { ';' }, 3);
            if (parts.Length < 3) return "#N;$";
            string block = parts[1], payload = parts[2];
            if (parts[0] == "#R") return Read(block);
            if (parts[0] == "#W" && Write(block, payload)) return $"#Y;{block};$";
            return "#N;$";
        }

        string Read(string block)
        {
            string payload;
            switch (block)
            {
                case "CA0": payload = string.Concat(Settings.Select(kv => $"{kv.Key}={kv.Value}\r\n")); break;
                case "spd": payload = Spd; break;
                case "sum": payload = Sum; break;
                case "CA1": payload = Inputs; break;
                case "T": var t = Clock; payload = $"{t.Day}-{t.Month}-{t.Year}-{t.Hour}-{t.Minute}-{t.Second}"; break;
                default: return "#N;$";
            }
            return $"#Y;{block};{payload}$";
        }

        bool Write(string block, string payload)
        {
            switch (block)
            {
                case "CA0":
                    foreach (var line in payload.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int eq = line.IndexOf('=');
                        if (eq <= 0) return false;
                        Settings[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                    return true;
                case "spd": if (!int.TryParse(payload, out _)) return false; Spd = payload; return true;
                case "sum": if (payload != "0" && payload != "1") return false; Sum = payload; return true;
                case "CA1": Inputs = payload; return true;
                case "T":
                    var f = payload.Split('-').Select(int.Parse).ToArray();
                    ClockOffset = new DateTime(f[2], f[1], f[0], f[3], f[4], f[5]) - DateTime.Now;
                    return true;
                default: return false;
            }
        }
    }
}
