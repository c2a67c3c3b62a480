/*
 * Holds three SMS settings, an on/off switch for SMS control and two alert delays, read from a
 * key/value map by SetPars or reset by Clear. Field events write per-slot changed and error flags
 * indexed by ArrayIndex, and the handlers fold them into HasChanged and HasError. Those setters
 * keep the value immediately and post a main-thread step that copies it to the main view model's
 * section entry, then raise the property notice. SetPars and Clear end by clearing the flags and
 * history, so their values become the unedited baseline.
 */
using System.Collections.Generic;
using System.Linq;
using Termostat.ContentClasess;
using UEventPools;
using Xamarin.Forms;
using LorvaVik.Views;
using Autofac;

namespace LorvaVik.ViewModels
{
    /// <summary>
    /// SMS control section: three fields whose flags roll up into section id 6.
    /// </summary>
    public class smsmModel : BaseViewModel
    {
        /// <summary>
        /// All three arrays have length count: slot 0 is CBR, slot 1 CTM, slot 2 BTO.
        /// </summary>
        public IEXTContent[] Values;
        const int count = 3;
        public bool[] ErrorFlags;
        public bool[] ChangedFlags;
        protected bool _HasChanged;
        protected bool _HasError;

        /// <summary>
        /// The arrays are allocated before onCreate because it writes Values by index and
        /// subscribes to each field.
        /// </summary>
        public smsmModel()
        {

            Title = Properties.Resources.TITLE7;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];
            Values = new IEXTContent[count];

            onCreate();
        }


        void onCreate()
        {
            // Each field's last constructor argument is its slot and matches the index it is
            // stored at; the handlers rely on that.
            Values[0] = new BoolContent(false, "SMS управление", "Выкл", "Вкл", "", 0);
            ((BoolContent)Values[0]).eHAS_Changed += SmsmModel_eHAS_Changed;
            ((BoolContent)Values[0]).eHAS_Error += SmsmModel_eHAS_Error;

            // Range 5 to 1440 minutes, starting at 0, which is below that minimum.
            Values[1] = new IntContent(0, "SMS оповещение \"NO CONNECT\" через: ",
                0, 5, 1440, "мин", 1);

            ((IntContent)Values[1]).OnlyOneStep = true;
            ((IntContent)Values[1]).eHAS_Changed += SmsmModel_eHAS_Changed;
            ((IntContent)Values[1]).eHAS_Error += SmsmModel_eHAS_Error;

            // Range 0 to 30 days.
            Values[2] = new IntContent(0, "SMS оповещение \"CONNECT OK\" через:", 
                0, 30, "сут", 2);
            ((IntContent)Values[2]).OnlyOneStep = true;
            ((IntContent)Values[2]).eHAS_Changed += SmsmModel_eHAS_Changed;
            ((IntContent)Values[2]).eHAS_Error += SmsmModel_eHAS_Error;
        }


        /// <summary>
        /// Clear sets CTM to 0, below its minimum of 5.
        /// </summary>
        internal void Clear()
        {
            // Defaults are set before the flags are cleared, so they do not show as edits.
            CBR.ResetTo(false);
            CTM.ResetTo(0);
            BTO.ResetTo(0);
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        /// <summary>
        /// Stores this field's error state in its slot; the section is in error while any of the
        /// three fields is.
        /// </summary>
        private void SmsmModel_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent p_ = (IEXTContent)sender;
            ErrorFlags[p_.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }

        /// <summary>
        /// Same for the changed flag; one changed field is enough to mark the section changed.
        /// </summary>
        private void SmsmModel_eHAS_Changed(object sender, UEPElementEventArgs eventArgs)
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
                // Set before dispatch, so the getter is current while the main-thread update is
                // pending.
                _HasChanged = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // First() throws if no section has id 6, and this lambda runs on the UI thread
                    // with no catch.
                    Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == 6).First().HasChanged = _HasChanged;
                    OnPropertyChanged(() => HasChanged);
                });
            }
        }

        public bool HasError
        {
            get { return _HasError; }
            set
            {
                // Same as HasChanged for the error marker, with the same First() lookup and no
                // catch.
                _HasError = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == 6).First().HasError = _HasError;
                    OnPropertyChanged(() => HasError);
                    
                });
            }
        }




        #region func
        /// <summary>
        /// Returns true at the first set flag and false only when all are clear.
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
        /// Typed views of the three slots; a content object assigned through these setters is not
        /// subscribed to the handlers.
        /// </summary>
        public BoolContent CBR
        {
            get => (BoolContent)Values[0]; set
            {
                Values[0] = value;
                OnPropertyChanged(() => CBR);
            }
        }
        public IntContent CTM
        {
            get => (IntContent)Values[1]; set
            {
                Values[1] = value;
                OnPropertyChanged(() => CTM);
            }
        }
        public IntContent BTO
        {
            get => (IntContent)Values[2]; set
            {
                Values[2] = value;
                OnPropertyChanged(() => BTO);
            }
        }

        #endregion

        #region parsing

        /// <summary>
        /// A missing key logs a warning and returns an empty string, which later parses to 0. A
        /// null map is caught the same way. A null value stored under the key throws at Trim.
        /// </summary>
        internal string Getparsvalue(Dictionary<string, string> settingValues, string v)
        {
            // Starts as "", which is what a null map returns, since the throw happens before
            // TryGetValue writes v_.
            string v_ = "";
            try
            {
                if (!settingValues.TryGetValue(v, out v_))
                {
                    App.logger.Warn("Параметр " + v + " не найден");
                }
            }
            catch { 
            
            }

            return v_.Trim() ;
        }

        /// <summary>
        /// Reads the keys "CBR", "CTM" and "BTO"; other keys are ignored.
        /// </summary>
        internal void SetPars(Dictionary<string, string> __Values)
        {

            int boolCBR = 0;
            try
            {
                // The try catches anything thrown inside Getparsvalue, so such a failure leaves
                // boolCBR at 0.
                int.TryParse(Getparsvalue(__Values, "CBR"), out boolCBR);
            }catch { }
            // Only "1" turns SMS control on; any other value, including a missing one, turns it
            // off.
            if (boolCBR == 1)
            {
                CBR.ResetTo(true);
            }
            else
            {
                CBR.ResetTo(false);
            }

            // Example: "30" gives 30, within 5 to 1440; a bad or absent value gives 0, below that
            // minimum.
            int CTMv = 0;
            try
            {
                int.TryParse(Getparsvalue(__Values, "CTM"), out CTMv);
            }
            catch { }
            CTM.ResetTo(CTMv);

            // Example: "7" gives 7 days, within 0 to 30; the 0 from an absent key is also in
            // range.
            int BTOv = 0;
            try
            {
                int.TryParse(Getparsvalue(__Values, "BTO"), out BTOv);
            }
            catch { }
            BTO.ResetTo(BTOv);


            // Clears flags and history after all three values are set; these array writes do not
            // pass through the HasChanged or HasError setters.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        #endregion


    }
}
