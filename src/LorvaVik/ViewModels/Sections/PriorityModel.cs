/*
 * Holds one on/off setting for which device gets priority on the RS232 port, loaded from a
 * key/value map by SetPars or reset by Clear. The field's changed and error events write into
 * per-slot flag arrays, and the handlers recompute HasChanged and HasError from them. Those
 * setters store the value at once, then on the main thread copy it onto the matching entry of the
 * main view model's section list before raising their own notice. SetPars and Clear both end by
 * clearing flags and history, so a loaded or default value is the new baseline.
 */
using System.Collections.Generic;
using System.Linq;
using Termostat.ContentClasess;
using UEventPools;
using Xamarin.Forms;

namespace LorvaVik.ViewModels.Sections
{
    /// <summary>
    /// RS232 port priority section: one field whose flags roll up into section id 8.
    /// </summary>
    public class PriorityModel : BaseViewModel
    {
        #region ipropmodel

        /// <summary>
        /// Per-field flags and contents, all of length count and indexed by each field's
        /// ArrayIndex.
        /// </summary>
        public bool[] ErrorFlags;
        public bool[] ChangedFlags;
        public IEXTContent[] Values;
        /// <summary>
        /// With one field, the only valid ArrayIndex is 0.
        /// </summary>
        const int count = 1;
        protected bool _HasChanged;
        protected bool _HasError;

        /// <summary>
        /// The arrays must exist before onCreate, which fills Values[0] and subscribes the
        /// handlers.
        /// </summary>
        public PriorityModel()
        {
            Title = Properties.Resources.TITLE9;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];
            Values = new IEXTContent[count];

            onCreate();
        }


        #endregion

        #region parsing

        

        /// <summary>
        /// Reads only the "BPP" key; other keys in the map are ignored.
        /// </summary>
        internal void SetPars(Dictionary<string, string> __Values)
        {

            int boolCBR = 0;
            // The try also catches anything thrown inside Getparsvalue, leaving boolCBR at 0;
            // TryParse sets it to 0 on unparsable text, so "abc" gives 0, and "2" gives 2, which
            // also means false.
            try
            {
                int.TryParse(Getparsvalue(__Values, "BPP"), out boolCBR);
            }
            catch { }
            // Only "1" gives true, which shows the "Модем" label; any other value, including a
            // missing one, gives false, which shows "БАРС".
            BPP.ResetTo(boolCBR == 1 ? true : false);


            // Clears flags and history after the value is set; these array writes do not go
            // through the HasChanged or HasError setters.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        /// <summary>
        /// Returns the trimmed value for key v; a null map throws inside the try before v_ is
        /// written, so the starting "" is returned.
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








        #region inst
        void onCreate()
        {

            // The labels run false then true: "БАРС" for false, "Модем" for true.
            Values[0] = new BoolContent(false, "Приоритет для RS232", "БАРС", "Модем", "", 0);
            ((BoolContent)Values[0]).eHAS_Changed += PriorityModel_eHAS_Changed;
            ((BoolContent)Values[0]).eHAS_Error += PriorityModel_eHAS_Error;

        }

        #endregion


        /// <summary>
        /// Resets BPP to false, the "БАРС" choice, then clears flags and history so that default is
        /// not reported as an edit.
        /// </summary>
        internal void Clear()
        {
            BPP.ResetTo(false);

            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        #endregion

        #region phandler
        /// <summary>
        /// Called by the field's error event; ArrayIndex picks the slot, and with one slot the
        /// section error simply follows this field.
        /// </summary>
        private void PriorityModel_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent p_ = (IEXTContent)sender;
            ErrorFlags[p_.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }

        /// <summary>
        /// Same as the error handler but for the changed flag, feeding HasChanged.
        /// </summary>
        private void PriorityModel_eHAS_Changed(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent p_ = (IEXTContent)sender;
            ChangedFlags[p_.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasChanged = isitchanged();
        }

        #endregion

        #region services

        public bool HasChanged
        {
            get => _HasChanged;
            set
            {
                // The backing field is set before dispatch, so the getter returns the new value
                // before the main-thread update runs.
                _HasChanged = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Lookup failures are swallowed, so the property change is still raised even
                    // when the section is missing.
                    try
                    {
                        // BarsMainVM is resolved from App.container on each call; with no entry of
                        // id 8, FirstOrDefault gives null and no section is touched.
                        Section FirstOrDefault = Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == 8).FirstOrDefault();
                        if (FirstOrDefault != null)
                        {
                            FirstOrDefault.HasChanged = _HasChanged;
                        }
                    }
                    catch
                    {

                    }
                    OnPropertyChanged(() => HasChanged);
                });
            }
        }

        public bool HasError
        {
            get => _HasError;
            set
            {
                // Same pattern as HasChanged, updating the section's error marker.
                _HasError = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Section FirstOrDefault = Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == 8).FirstOrDefault();
                        if (FirstOrDefault != null)
                        {
                            FirstOrDefault.HasError = _HasError;
                        }
                    }
                    catch
                    {

                    }
                    OnPropertyChanged(() => HasError);

                });
            }
        }


        #endregion

        #region logika

        /// <summary>
        /// True as soon as any slot is set; all false gives false.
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
        /// Typed view of Values[0]; an object assigned through the setter is not subscribed to the
        /// handlers, so its events do not reach the flags.
        /// </summary>
        public BoolContent BPP
        {
            get => (BoolContent)Values[0]; set
            {
                Values[0] = value;
                OnPropertyChanged(() => BPP);
            }
        }

        #endregion
    }
}
