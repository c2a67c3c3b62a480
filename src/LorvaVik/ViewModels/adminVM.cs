/*
 * Keeps seven identity fields of one device section as content objects in a single array, each
 * wired to shared change and error handlers. SetValue reads a parsed key/value map through
 * Getparsvalue, resets every field and then clears all flags; Clear does the same with placeholder
 * values. Each field event sets one slot in ChangedFlags or ErrorFlags, and the section-wide
 * HasChanged or HasError is recomputed as the OR of that array. Those setters store the value at
 * once and post the update of section 0 in BarsMainVM, plus the property-changed notice, to the
 * main thread. The typed properties are casts over the Values slots.
 */
using App2.ViewModels;
using Autofac;
using LorvaVik.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Termostat.ContentClasess;
using UEventPools;

namespace LorvaVik.ViewModels
{
    /// <summary>
    /// Identity section with seven fields. The handlers index the flag arrays by each field's
    /// ArrayIndex, so the slot number and the constructor's last argument must match.
    /// </summary>
    public class adminVM: BaseViewModel
    {
        /// <summary>
        /// One flag per field, indexed by the field's ArrayIndex. The array length is what
        /// hasitError and isitchanged scan.
        /// </summary>
        public bool[] ErrorFlags;
        public bool[] ChangedFlags;
        private const int count = 7;
        public Termostat.ContentClasess.IEXTContent[] Values;
        protected bool _HasChanged;
        protected bool _HasError;
        public UInt32 _ID = 1;

        public adminVM()
        {
            Title = Properties.Resources.TITLE1;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];
            Values = new IEXTContent[count];
            // Runs after Values is allocated, because it stores the content objects into those
            // slots. Every typed property reads a slot and casts it, so none of them can be used
            // before create has run.
            create();
        }

        /// <summary>
        /// A missing key logs a warning and returns an empty string. The value is trimmed, and null
        /// becomes an empty string.
        /// </summary>
        internal string Getparsvalue(Dictionary<string, string> settingValues, string v)
        {
            string _result = "";
            try
            {
                // On a missing key TryGetValue leaves _result null, which is why the return
                // coalesces it. The empty catch also turns any exception from the lookup into an
                // empty result. Example: a map holding CSV as " 1.2 " gives "1.2" for key CSV.
                if (!settingValues.TryGetValue(v, out _result))
                {
                    App.logger.Warn($"Параметр {v} не найден");
                }
            }
            catch { }
            return (_result ?? "").Trim();
        }

        /// <summary>
        /// Fills the fields from a parsed key/value map. It then marks everything unchanged and
        /// error-free, so loaded values do not show as edits.
        /// </summary>
        public void SetValue(Dictionary<string, string> __Values, string bmod)
        {
            // A missing CBN key reaches ResetTo as an empty string.
            ID.ResetTo(Getparsvalue(__Values,"CBN"));
            Int32 __val = 0;
            try
            {
                // If BSN is missing or not a number, the serial becomes 0. That is below
                // IntContent's minimum of 1.
                Int32.TryParse(Getparsvalue(__Values, "BSN"), out __val);
            }
            catch { }
            SN.ResetTo(__val);
            Softver.ResetTo(Getparsvalue(__Values, "CSV"));
            Hard.ResetTo(Getparsvalue(__Values, "CHV"));
            CCRC.ResetTo(Getparsvalue(__Values, "CCRC"));
            BSI.ResetTo(Getparsvalue(__Values, "BSI"));
            // Bmod comes from the argument, not from the map, and is not trimmed.
            Bmod.ResetTo(bmod);
            // Runs after all ResetTo calls, so any change or error events they raised are wiped
            // out.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        /// <summary>
        /// Restores the placeholder identity and serial 1. Bmod keeps its value.
        /// </summary>
        internal void Clear()
        {
            ID.ResetTo("Тест БАРС");
            // Serial 1 is the IntContent minimum set in create, so the cleared serial stays inside
            // the 1 to 999999 range.
            SN.ResetTo(1);
            Softver.ResetTo("");
            Hard.ResetTo("");
            CCRC.ResetTo("");
            BSI.ResetTo("");
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        /// <summary>
        /// Every field gets OnlyOneStep and both handlers. The delegate type follows the content's
        /// generic type, EXTContent&lt;string&gt; for text fields and EXTContent&lt;int&gt; for the
        /// serial, but all of them bind to the same two methods.
        /// </summary>
        private void create()
        {
            // In every entry below the last argument equals the array index.
            Values[0] = new IDBARSContent("", "Идентификатор", 0);
            ((IDBARSContent)Values[0]).OnlyOneStep = true;
            ((IDBARSContent)Values[0]).eHAS_Changed += new EXTContent<string>.ContentChangedHandler(AdminVM_eHAS_Changed);
            ((IDBARSContent)Values[0]).eHAS_Error += new EXTContent<string>.ContentErrorHandler(AdminVM_eHAS_Error);

            // The serial number range is 1 to 999999.
            Values[1] = new IntContent(1, "Заводской номер", 1, 999999, 1);
            ((IntContent)Values[1]).OnlyOneStep = true;
            ((IntContent)Values[1]).eHAS_Changed += new EXTContent<int>.ContentChangedHandler(AdminVM_eHAS_Changed);
            ((IntContent)Values[1]).eHAS_Error += new EXTContent<int>.ContentErrorHandler(AdminVM_eHAS_Error);

            // Slots 2 to 6 are plain StringContent objects. Their second argument is the display
            // label, and no range is given for them.
            Values[2] = new StringContent("", "Softver", 2);
            ((StringContent)Values[2]).OnlyOneStep = true;
            ((StringContent)Values[2]).eHAS_Changed += new EXTContent<string>.ContentChangedHandler(AdminVM_eHAS_Changed);
            ((StringContent)Values[2]).eHAS_Error += new EXTContent<string>.ContentErrorHandler(AdminVM_eHAS_Error);

            Values[3] = new StringContent("", "Hard", 3);
            ((StringContent)Values[3]).OnlyOneStep = true;
            ((StringContent)Values[3]).eHAS_Changed += new EXTContent<string>.ContentChangedHandler(AdminVM_eHAS_Changed);
            ((StringContent)Values[3]).eHAS_Error += new EXTContent<string>.ContentErrorHandler(AdminVM_eHAS_Error);

            Values[4] = new StringContent("", "CRC", 4);
            ((StringContent)Values[4]).OnlyOneStep = true;
            ((StringContent)Values[4]).eHAS_Changed += new EXTContent<string>.ContentChangedHandler(AdminVM_eHAS_Changed);
            ((StringContent)Values[4]).eHAS_Error += new EXTContent<string>.ContentErrorHandler(AdminVM_eHAS_Error);

            Values[5] = new StringContent("", "Идентификатор SIM карты", 5);
            ((StringContent)Values[5]).OnlyOneStep = true;
            ((StringContent)Values[5]).eHAS_Changed += new EXTContent<string>.ContentChangedHandler(AdminVM_eHAS_Changed);
            ((StringContent)Values[5]).eHAS_Error += new EXTContent<string>.ContentErrorHandler(AdminVM_eHAS_Error);

            Values[6] = new StringContent("", "Модель", 6);
            ((StringContent)Values[6]).OnlyOneStep = true;
            ((StringContent)Values[6]).eHAS_Changed += new EXTContent<string>.ContentChangedHandler(AdminVM_eHAS_Changed);
            ((StringContent)Values[6]).eHAS_Error += new EXTContent<string>.ContentErrorHandler(AdminVM_eHAS_Error);
        }

        private void AdminVM_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent data = (IEXTContent)sender;
            // A sender that does not implement IEXTContent throws InvalidCastException here.
            ErrorFlags[data.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            // Example: if field 1 reports an error, ErrorFlags[1] becomes true and HasError is
            // true even when the other six flags are false. HasError only drops back to false once
            // all seven flags are false again.
            HasError = hasitError();
        }

        private void AdminVM_eHAS_Changed(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent data = (IEXTContent)sender;
            ChangedFlags[data.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            // Same scheme as the error handler, applied to ChangedFlags and HasChanged.
            HasChanged = isitchanged();
        }

        public bool HasChanged
        {
            get
            {
                return _HasChanged;
            }
            set
            {
                // The getter returns the new value at once, while the section entry and the
                // binding update later. The posted lambda reads _HasChanged when it runs, so two
                // quick sets both push the latest value.
                _HasChanged = value;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // Section id 0 in BarsMainVM is the identity section. First throws if it is
                    // missing.
                    var sectionVM = App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == 0).First();
                    sectionVM.HasChanged = _HasChanged;
                    OnPropertyChanged(() => HasChanged);
                });
            }
        }

        public bool HasError
        {
            get
            {
                return _HasError;
            }
            set
            {
                _HasError = value;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // Mirrors HasChanged for errors, and targets the same section id 0.
                    var sectionVM = App.container.Resolve<BarsMainVM>().lSection.Where(it=>it.id==0).First();
                    sectionVM.HasError = _HasError;
                    OnPropertyChanged(() => HasError);
                });
            }
        }

        protected Boolean isitchanged()
        {
            // Returns true at the first set flag. With all seven flags false it returns false.
            for (int i = 0; i < ChangedFlags.Length; i++)
            {
                if (ChangedFlags[i])
                {

                    return true;
                }
            }
            return false;
        }

        protected Boolean hasitError()
        {
            for (int i = 0; i < ErrorFlags.Length; i++)
            {
                if (ErrorFlags[i])
                {

                    return true;
                }
            }
            return false;
        }
        public IDBARSContent ID
        {

            get
            {
                // The cast assumes slot 0 still holds an IDBARSContent. The setter does not check
                // that.
                return (IDBARSContent)Values[0];
            }
            set
            {

                // Assigning a new object here does not subscribe the handlers that create
                // attached. The new field's events update the flag arrays only if it was
                // subscribed somewhere else.
                Values[0] = value;
                OnPropertyChanged(() => ID);
            }
        }
        public IntContent SN
        {

            get
            {
                // Slot 1 is created as IntContent. A replacement of another type would make this
                // cast throw.
                return (IntContent)Values[1];
            }
            set
            {
                Values[1] = value;
                 OnPropertyChanged(() => SN);
            }
        }
        
        public StringContent  Softver
        {

            get
            {
                return (StringContent)Values[2];
            }
            set
            {
                Values[2] = value;
           OnPropertyChanged(() => Softver);
            }
        }
        public StringContent Hard
        {

            get
            {
                return (StringContent)Values[3];
            }
            set
            {
                Values[3] = value;
                OnPropertyChanged(() => Hard);
            }
        }
        
         public StringContent CCRC
        {

            get
            {
                return (StringContent)Values[4];
            }
            set
            {
                Values[4] = value;
                OnPropertyChanged(() => CCRC);
            }
        }

        public StringContent BSI
        {

            get
            {
                return  (StringContent)Values[5];
            }
            set
            {
                Values[5] = value;
                OnPropertyChanged(() => BSI);
            }
        }

        public StringContent Bmod
        {

            get
            {
                // Slot 6 holds the model text. SetValue fills it from its bmod argument, and Clear
                // leaves it as it is.
                return (StringContent)Values[6];
            }
            set
            {
                Values[6] = value;
                OnPropertyChanged(() => Bmod);
            }
        }
    }
}
