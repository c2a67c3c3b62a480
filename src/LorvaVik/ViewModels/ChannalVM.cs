/*
 * Holds six channel settings in Values: two IP addresses, a port, a phone number, a bool and a
 * packet period, each with a changed flag and an error flag by slot. Field events land in two
 * handlers that store the flag at the sender's ArrayIndex and recompute HasChanged and HasError.
 * Those setters push the result on the main thread to the BarsMainVM section whose id equals _ID.
 * SetPars and SetPars2 load the same six fields from a string dictionary under two different key
 * sets, and Clear restores defaults. All three then set each field's new baseline and zero the
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using LorvaVik.Properties;
using Termostat.ContentClasess;
using UEventPools;
using Xamarin.Forms;

namespace LorvaVik.ViewModels
{
    public class ChannalVM : BaseViewModel
    {

        #region ErrorFlags and ChangedFlags
        /// <summary>
        /// One flag per field, indexed by each field's ArrayIndex. The section counts as changed
        /// or in error if any flag is set.
        /// </summary>
        public bool[] ErrorFlags;
        public bool[] ChangedFlags;
        #endregion
        public IEXTContent[] Values;
        const int count = 6;
        protected bool _HasChanged;
        protected bool _HasError;
        /// <summary>
        /// Read on every HasChanged or HasError set, so changing it sends later updates to a
        /// different section.
        /// </summary>
        public uint _ID = 2;
        /// <summary>
        /// Flag arrays and Values are sized to count before onCreate fills them.
        /// </summary>
        public ChannalVM()
        {

            Title = Properties.Resources.TITLE3;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];

            Values = new IEXTContent[count];


            onCreate();
        }

        private void onCreate()
        {

            // The last constructor argument is the field's ArrayIndex, so it must match its slot
            // in Values and stay below count.
            Values[0] = new IPContent("203.0.113.10", "IP адрес:", 0);
            ((IPContent)Values[0]).OnlyOneStep = true;


            ((IPContent)Values[0]).eHAS_Changed += ChannalVM_eHAS_Changed;
            ((IPContent)Values[0]).eHAS_Error += ChannalVM_eHAS_Error;




            Values[1] = new IPContent("0.0.0.0", "IP адрес резервный:", 1);
            ((IPContent)Values[1]).OnlyOneStep = true;


            ((IPContent)Values[1]).eHAS_Changed += ChannalVM_eHAS_Changed;
            ((IPContent)Values[1]).eHAS_Error += ChannalVM_eHAS_Error;

            // This IntContent overload takes two extra numbers between the label and the index;
            // the index stays last.
            Values[2] = new IntContent(2780, "Порт:", 10, 65535, 2);



            ((IntContent)Values[2]).OnlyOneStep = true;
            ((IntContent)Values[2]).eHAS_Changed += ChannalVM_eHAS_Changed;
            ((IntContent)Values[2]).eHAS_Error += ChannalVM_eHAS_Error;



            Values[3] = new PhoneContent("", "Телефон :", 3);
            ((PhoneContent)Values[3]).OnlyOneStep = true;

            ((PhoneContent)Values[3]).eHAS_Changed += ChannalVM_eHAS_Changed;
            ((PhoneContent)Values[3]).eHAS_Error += ChannalVM_eHAS_Error;


            // This BoolContent overload has one more string argument than the one in CSD_model;
            // the index 4 is still last.
            Values[4] = new BoolContent(false, "Удаленное вкл.", "выкл", "вкл", "", 4);
            ((BoolContent)Values[4]).eHAS_Changed += ChannalVM_eHAS_Changed;
            ((BoolContent)Values[4]).eHAS_Error += ChannalVM_eHAS_Error;



            // Same index rule as above: slot 5, with extra arguments before it.
            Values[5] = new IntContent(200, "Период сборки пакета", 35, 9000, "мс", 5);
            ((IntContent)Values[5]).OnlyOneStep = true;
            ((IntContent)Values[5]).eHAS_Changed += ChannalVM_eHAS_Changed;
            ((IntContent)Values[5]).eHAS_Error += ChannalVM_eHAS_Error;


        }

        internal void Clear()
        {
            // Defaults mirror onCreate, so Clear brings the section back to its construction
            // state.
            IP1.ResetTo("203.0.113.10");
            IP2.ResetTo("0.0.0.0");
            Port.ResetTo(2780);
            Phone.ResetTo("");
            BCH.ResetTo(false);
            CTC.ResetTo(200);
            // Marks each field unchanged and truncates its history so the defaults become the
            // baseline, then clears every flag.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }






        /// <summary>
        /// For example, an error on Port (index 2) sets ErrorFlags[2]; HasError stays true until
        /// every slot is false.
        /// </summary>
        private void ChannalVM_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent it = (IEXTContent)sender;
            ErrorFlags[it.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }
        private void ChannalVM_eHAS_Changed(object sender, UEventPools.UEPElementEventArgs eventArgs)
        {
            IEXTContent it = (IEXTContent)sender;
            ChangedFlags[it.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasChanged = isitchanged();
        }


        public bool HasChanged
        {
            get => _HasChanged;
            set
            {
                _HasChanged = value;
                // The section update and the notice run later on the main thread and read
                // _HasChanged at that time, not at the moment of the set.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // First() throws InvalidOperationException when no section in
                    // BarsMainVM.lSection has id equal to _ID.
                    var te = App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == _ID).First();
                    te.HasChanged = _HasChanged;
                    OnPropertyChanged(() => HasChanged);
                });

            }
        }
        public bool HasError
        {
            get => _HasError;
            set
            {
                _HasError = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    var te = App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == _ID).First();
                    te.HasError = _HasError;
                    OnPropertyChanged(() => HasError);
                });
            }
        }




        /// <summary>
        /// Stops at the first set flag; an all-false array returns false.
        /// </summary>
        protected bool isitchanged()
        {
            for (int i = 0; i < ChangedFlags.Length; i++)
            {
                if (ChangedFlags[i])
                    return true;
            }
            return false;
        }

        protected bool hasitError()
        {
            for (int i = 0; i < ErrorFlags.Length; i++)
            {
                if (ErrorFlags[i])
                    return true;
            }
            return false;
        }




        /// <summary>
        /// Each setter replaces a Values slot. The new object has none of the handlers that
        /// onCreate attached, so its events would not reach the flag arrays.
        /// </summary>
        public IPContent IP1
        {
            get { return (IPContent)Values[0]; }
            set
            {
                Values[0] = value;
                OnPropertyChanged(() => IP1);
            }
        }

        public IPContent IP2
        {
            get { return (IPContent)Values[1]; }
            set
            {
                Values[1] = value;
                OnPropertyChanged(() => IP2);
            }
        }
        public IntContent Port
        {
            get { return (IntContent)Values[2]; }
            set
            {
                Values[2] = value;
                OnPropertyChanged(() => Port);
            }
        }
        public PhoneContent Phone
        {
            get { return (PhoneContent)Values[3]; }
            set
            {
                Values[3] = value;
                OnPropertyChanged(() => Phone);
            }
        }


        public BoolContent BCH
        {
            get { return (BoolContent)Values[4]; }
            set
            {
                Values[4] = value;
                OnPropertyChanged(() => BCH);
            }
        }

        public IntContent CTC
        {
            get { return (IntContent)Values[5]; }
            set
            {
                Values[5] = value;
                OnPropertyChanged(() => CTC);
            }
        }


        //===============Методы===========================//


        internal string Getparsvalue(Dictionary<string, string> parsmap, string v)
        {
            // Returns the trimmed value for key v, or "" when it is missing or null. For example,
            // " 2780 " comes back as "2780".
            string value = "";
            // Any exception thrown by the lookup or by the logger is swallowed, and the method
            // then returns "".
            try
            {
                // A missing key is only logged. value is then null, which the null-coalescing return
                // below turns into "".
                if (!parsmap.TryGetValue(v, out value))
                {
                    App.logger.Warn($"Параметр {v} не найден");
                }
            }
            catch
            { }
            return value?.Trim() ?? "";
        }


        /// <summary>
        /// IP1, IP2 and Phone take the trimmed text as it is, empty when the key is missing. Only
        /// the three numeric fields fall back to defaults.
        /// </summary>
        internal void SetPars(Dictionary<string, string> __Values)
        {
            IP1.ResetTo(Getparsvalue(__Values, nameof(Params.CSI0)));
            IP2.ResetTo(Getparsvalue(__Values, nameof(Params.CSI1)));
            Phone.ResetTo(Getparsvalue(__Values, nameof(Params.CD0)));
            // A missing or malformed port keeps the default of 2780.
            int tPort = 2780;
            try
            {
                // TryParse sets tPort to 0 when it fails, so the default has to be assigned again.
                // For example, "abc" gives 2780, not 0.
                if (!int.TryParse(Getparsvalue(__Values, nameof(Params.CSP0)), out tPort)) tPort = 2780;
            }
            catch
            { }

            Port.ResetTo(tPort);

            // No fallback is needed here: a failed parse leaves 0, and only exactly 1 turns BCH
            // on. "1" gives true, while "0", "2" or a missing key give false.
            int tBCH = 0;
            try
            {
                int.TryParse(Getparsvalue(__Values, nameof(Params.BCH0)), out tBCH);
            }
            catch
            { }
            BCH.ResetTo(tBCH == 1);


            int tCTC = 200;
            try
            {
                // Same pattern as the port: an empty or non-numeric value gives 200.
                if (!int.TryParse(Getparsvalue(__Values, nameof(Params.CTC0)), out tCTC)) tCTC = 200;
            }
            catch
            { }

            CTC.ResetTo(tCTC);
            // Makes the loaded values the new baseline and clears every flag, so a fresh load
            // shows nothing changed or in error.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }








        }
        /// <summary>
        /// Same steps and defaults as SetPars, but reads the second key set: CSI2, CSI3, CD1, CSP1,
        /// BCH1 and CTC1.
        /// </summary>
        internal void SetPars2(System.Collections.Generic.Dictionary<string, string> __Values)
        {
            IP1.ResetTo(Getparsvalue(__Values, nameof(Params.CSI2)));
            IP2.ResetTo(Getparsvalue(__Values, nameof(Params.CSI3)));
            Phone.ResetTo(Getparsvalue(__Values, nameof(Params.CD1)));
            int tPort = 2780;
            try
            {
                if (!int.TryParse(Getparsvalue(__Values, nameof(Params.CSP1)), out tPort)) tPort = 2780;
            }
            catch
            { }

            Port.ResetTo(tPort);

            int tBCH = 0;
            try
            {
                int.TryParse(Getparsvalue(__Values, nameof(Params.BCH1)), out tBCH);
            }
            catch
            { }
            BCH.ResetTo(tBCH == 1);


            int tCTC = 200;
            try
            {
                if (!int.TryParse(Getparsvalue(__Values, nameof(Params.CTC1)), out tCTC)) tCTC = 200;
            }
            catch
            { }

            CTC.ResetTo(tCTC);

            // Same baseline reset as in SetPars.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }
    }
}
