using System;
using System.Collections.Generic;
using System.Linq;

namespace LorvaVik.ViewModels
{
    /// <summary>
    /// The controller's setting keys, by their index in parsmap. BSN, CSV, CHV, CCRC and BSI are
    /// read-only: the controller reports them and no write sends them.
    /// </summary>
    public enum Params
    {
        BSN = 0, CSV = 1, CHV = 2, CBN = 3,
        CSI0 = 4, CSI1 = 5, CSI2 = 6, CSI3 = 7, CSP0 = 8, CSP1 = 9,
        CGA = 10, CGP = 11, CGG = 12, CBR = 13, CD0 = 14, CD1 = 15, CCRC = 16,
        CTT = 17, CTM = 18, CTW = 19, CTU = 20, CTD = 21, CTC0 = 22, CTC1 = 23, BSI = 24,
        BCH0 = 27, BCH1 = 28, BTO = 29, BPP = 30
    }

    /// <summary>
    /// Parses the controller's replies (#Y;block;payload$) into the values the section models
    /// read. The four settings replies are set first, then pars(mode) splits them.
    /// </summary>
    public class ParamParaser
    {
        /// <summary>
        /// Baud rates by the low bits of the spd code, as BarsMainVM.CreateBlock2 encodes them.
        /// </summary>
        static readonly int[] BaudRates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        public string MainSettings;
        public string SPDSettings;
        public string RsumSettings;
        public string CA1Settings;

        public readonly Dictionary<int, string> parsmap = Enum.GetValues(typeof(Params)).Cast<Params>().ToDictionary(p => (int)p, p => p.ToString());

        public Dictionary<string, string> settingValues = new Dictionary<string, string>();
        public List<string> inputValues = new List<string>();
        public List<int> csdValues = new List<int>();

        /// <summary>
        /// The payload of a #Y;block;payload$ reply.
        /// </summary>
        static string Payload(string reply)
        {
            if (reply == null || !reply.StartsWith("#Y;") || !reply.EndsWith("$"))
                throw new FormatException("Bad reply: " + reply);
            var body = reply.Substring(3, reply.Length - 4);
            int sep = body.IndexOf(';');
            return sep < 0 ? "" : body.Substring(sep + 1);
        }

        /// <summary>
        /// KEY=value lines, split at the first '='.
        /// </summary>
        static Dictionary<string, string> Lines(string payload)
        {
            var res = new Dictionary<string, string>();
            foreach (var line in payload.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) res[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            return res;
        }

        /// <summary>
        /// Mode 1 (AC) also takes the second input's fields from CA1.
        /// </summary>
        public void pars(int mode)
        {
            settingValues = Lines(Payload(MainSettings));

            var inputs = Lines(Payload(CA1Settings));
            inputValues = new List<string>();
            inputValues.AddRange(inputs["CI0"].Split('\t'));
            if (mode == 1)
                inputValues.AddRange(inputs["CI1"].Split('\t'));

            int code = int.Parse(Payload(SPDSettings).Trim());
            int parity = (code >> 4) & 3;
            int cgg;
            int.TryParse(Getparsvalue(nameof(Params.CGG)), out cgg);
            csdValues = new List<int>
            {
                cgg,
                int.Parse(Payload(RsumSettings).Trim()),
                BaudRates[Math.Min(code & 0x0F, BaudRates.Length - 1)],
                parity == 0 ? 0 : parity - 1,
                (code & 64) != 0 ? 1 : 0
            };
        }

        public string Getparsvalue(string key)
        {
            string value;
            return settingValues.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The clock of a #Y;T;d-m-yyyy-h-m-s$ reply as dd.MM.yyyy HH:mm:ss; "" for a reply that
        /// does not hold one.
        /// </summary>
        public string TimePars(string reply)
        {
            try
            {
                var f = Payload(reply).Split('-').Select(int.Parse).ToArray();
                return new DateTime(f[2], f[1], f[0], f[3], f[4], f[5]).ToString("dd.MM.yyyy HH:mm:ss");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// A ping reply #Y;level;ch1;ch2$: the raw signal level 0..31 and whether each channel has
        /// its link. Throws FormatException for any other text.
        /// </summary>
        public void Pingpars(string reply, out int level, out bool ch1, out bool ch2)
        {
            var f = (reply ?? "").TrimEnd('$').Split(';');
            if (f.Length < 4 || f[0] != "#Y" || !int.TryParse(f[1], out level))
                throw new FormatException("Bad ping reply: " + reply);
            ch1 = f[2] == "1";
            ch2 = f[3] == "1";
        }

        /// <summary>
        /// HH\tMM gives [HH, MM].
        /// </summary>
        public List<int> parsShedule(string value)
        {
            return value.Split('\t').Select(int.Parse).ToList();
        }
    }
}
