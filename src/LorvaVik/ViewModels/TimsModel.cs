/*
 * Holds two timing settings, a transparent-channel timeout and a reconnect pause, read from a
 * key/value map by SetPars or reset by Clear. Each field's changed and error events store a flag
 * in the slot given by its ArrayIndex, and the handlers then recompute HasChanged and HasError
 * across all slots. The setters keep the value at once and post a main-thread update that copies
 * it to the main view model's section entry and raises the property notice. Loading and clearing
 * both end by zeroing the flags and history, making the new values the baseline.
 */
using System.Collections.Generic;
using System.Linq;
using Termostat.ContentClasess;
using UEventPools;
using Xamarin.Forms;
using Autofac;
using LorvaVik.Views;

namespace LorvaVik.ViewModels
{
    /// <summary>
    /// Link timeout section: two fields whose flags roll up into section id 4.
    /// </summary>
    public class TimsModel : BaseViewModel
    {

        /// <summary>
        /// Values, ErrorFlags and ChangedFlags all have length count; slot 0 is CTT and slot 1 is
        /// CTW.
        /// </summary>
        public IEXTContent[] Values;
        const int count = 2;
        public bool[] ErrorFlags;
        public bool[] ChangedFlags;

        #region proptoserv
        protected bool _HasChanged;
        protected bool _HasError;
        #endregion

        #region parsing

        /// <summary>
        /// Looks up key v and trims the result; a null map is caught inside and gives "", and an
        /// absent key also logs a warning.
        /// </summary>
        internal string Getparsvalue(Dictionary<string, string> settingValues, string v)
        {
            string v_ = "";
            try
            {
                if (!settingValues.TryGetValue(v, out v_))
                {
                    App.logger.Warn("Параметр " + v + " не найден");
                }
            }
            catch { }
            return v_.Trim();
        }

        /// <summary>
        /// A missing or unparsable key gives 0, which is below both field minimums, so the range
        /// check decides whether the section then shows an error.
        /// </summary>
        public void SetPars(Dictionary<string, string> __Values)
        {
            
            // Example: "300" parses to 300, inside 10 to 6000; "abc" makes TryParse set CTTv to 0,
            // and anything thrown inside Getparsvalue is caught with CTTv still 0.
            int CTTv = 0;
            try
            {
                int.TryParse(Getparsvalue(__Values, "CTT"), out CTTv);
            }
            catch { }
            CTT.ResetTo(CTTv);

            // Same handling for the reconnect pause; for example "15" gives 15, inside 1 to 60.
            int CTWv = 0;
            try
            {
                int.TryParse(Getparsvalue(__Values, "CTW"), out CTWv);
            }
            catch { }
            CTW.ResetTo(CTWv);
           


            // Flags are reset after loading, so the device's values are not counted as edits.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        #endregion



        /// <summary>
        /// Allocates the three arrays before onCreate, which fills Values and subscribes the
        /// handlers to each field.
        /// </summary>
        public TimsModel()
        {
            Title = Properties.Resources.TITLE5;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];
            Values = new IEXTContent[count];

            onCreate();
        }

        /// <summary>
        /// Clear sets CTT to 60 and CTW to 1, not the 120 and 1 given at construction.
        /// </summary>
        internal void Clear()
        {
            // Defaults are written first and the flags cleared afterwards, so they are not
            // reported as edits.
            CTT.ResetTo(60);
            CTW.ResetTo(1);
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        void onCreate()
        {
            
            // Timeout from 10 to 6000 seconds, starting at 120.
            Values[0] = new IntContent(120, "Тайм-аут\n\"Прозрачного\" канала :",
                10, 6000, "сек", 0);
            ((IntContent)Values[0]).OnlyOneStep = true;
            ((IntContent)Values[0]).eHAS_Changed += TimsModel_eHAS_Changed;
            ((IntContent)Values[0]).eHAS_Error += TimsModel_eHAS_Error;

            // Reconnect pause from 1 to 60 minutes.
            Values[1] = new IntContent(1, "Пауза\nпереподключения :", 
                1, 60, "мин", 1);
            ((IntContent)Values[1]).OnlyOneStep = true;
            ((IntContent)Values[1]).eHAS_Changed += TimsModel_eHAS_Changed;
            ((IntContent)Values[1]).eHAS_Error += TimsModel_eHAS_Error;
        }

        /// <summary>
        /// Records this field's error state in its slot; the section is in error while either field
        /// is.
        /// </summary>
        private void TimsModel_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent p_ = (IEXTContent)sender;
            ErrorFlags[p_.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }

        /// <summary>
        /// Same for the changed flag; the section counts as changed while either field differs.
        /// </summary>
        private void TimsModel_eHAS_Changed(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent p_ = (IEXTContent)sender;
            ChangedFlags[p_.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasChanged = isitchanged();
        }

        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                // Stored before dispatch, so reads on the calling thread see it at once.
                _HasChanged = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // First() throws if no section has id 4.
                    Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == 4).First().HasChanged = _HasChanged;
                    OnPropertyChanged(() => HasChanged);
                });
            }
        }

        public bool HasError
        {
            get { return _HasError; }
            set
            {
                // Same as HasChanged for the error marker; this lookup also uses First() with no
                // try.
                _HasError = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == 4).First().HasError = _HasError;
                    OnPropertyChanged(() => HasError);
                    
                });
            }
        }




        #region func
        /// <summary>
        /// Scans every slot and returns true on the first set flag; for example {false, true} gives
        /// true.
        /// </summary>
        protected bool isitchanged()
        {
            for (int i = 0; i < ChangedFlags.Length; i++)
            {
                if (ChangedFlags[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan over ErrorFlags.
        /// </summary>
        protected bool hasitError()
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


        #endregion



        #region props

        /// <summary>
        /// Typed view of Values[0]; a replacement assigned here is not subscribed to the handlers,
        /// so its events do not reach the flags.
        /// </summary>
        public IntContent CTT
        {
            get => (IntContent)Values[0]; set
            {
                Values[0] = value;
                OnPropertyChanged(() => CTT);
            }
        }
        /// <summary>
        /// Typed view of Values[1], with the same rule for replacements.
        /// </summary>
        public IntContent CTW
        {
            get => (IntContent)Values[1]; set
            {
                Values[1] = value;
                OnPropertyChanged(() => CTW);
            }
        }

        #endregion
    }
}
