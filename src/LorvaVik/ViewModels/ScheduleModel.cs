/*
 * Holds four IntContent values and tracks, for each one, whether it has changed and whether it is
 * in error. Each value's eHAS_Changed and eHAS_Error events write a flag at that value's
 * ArrayIndex, and the combined HasChanged or HasError is then recomputed from all flags. The
 * property setter copies that result onto the section with id 5 in BarsMainVM on the main thread.
 * SetValue loads the values from a list and Clear resets them to zero; both leave every flag
 * false.
 */
using App2.ViewModels;
using Autofac;
using LorvaVik.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using UEventPools;

namespace LorvaVik.ViewModels
{
    public class ScheduleModel : BaseViewModel
    {
        public Termostat.ContentClasess.IntContent[] Values;
        /// <summary>
        /// Parallel to Values: slot i holds the latest error or changed state reported by
        /// Values[i].
        /// </summary>
        public bool[] ErrorFlags;
        public bool[] ChangedFlags;
        /// <summary>
        /// Fixed slot count. SetValue reads this many items, so its list needs at least four
        /// entries or indexing throws.
        /// </summary>
        private const int count = 4;
        protected bool _HasChanged;
        protected bool _HasError;

        public ScheduleModel()
        {
            Title = Properties.Resources.TITLE6;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];
            Values = new Termostat.ContentClasess.IntContent[count];
            onCreate();
        }
        public void SetValue(List<int> _Values)
        {
            for (int i = 0; i < count; i++)
            {
                Values[i].ResetTo(_Values[i]);
            }
            // Flags are cleared in a second pass after every ResetTo, so anything set while
            // loading is overwritten and the loaded values become the unchanged starting point.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }


        private void onCreate()
        {
            // The last constructor argument must equal the array slot. The event handlers use it
            // (ArrayIndex) as the index into the flag arrays.
            Values[0] = new Termostat.ContentClasess.IntContent(0, "", 0, 23, 0);
            Values[0].OnlyOneStep = true;
            Values[1] = new Termostat.ContentClasess.IntContent(0, "", 0, 59, 1);
            Values[1].OnlyOneStep = true;
            Values[2] = new Termostat.ContentClasess.IntContent(0, "", 0, 23, 2);
            Values[2].OnlyOneStep = true;
            Values[3] = new Termostat.ContentClasess.IntContent(0, "", 0, 59, 3);
            Values[3].OnlyOneStep = true;
            for (int i = 0; i < count; i++)
            {
                // All four values share the same handlers, which tell the senders apart only by
                // ArrayIndex.
                Values[i].eHAS_Changed += new Termostat.ContentClasess.EXTContent<int>.ContentChangedHandler(ScheduleModel_eHAS_Changed);
                Values[i].eHAS_Error += new Termostat.ContentClasess.EXTContent<int>.ContentErrorHandler(ScheduleModel_eHAS_Error);
            }
        }

        internal void Clear()
        {
            // Resets go through the named properties, which map to Values[0] to Values[3], so this
            // has the same effect as SetValue with four zeros.
            BeginHH.ResetTo(0);
            BeginMM.ResetTo(0);
            EndnHH.ResetTo(0);
            EndMM.ResetTo(0);
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        private void ScheduleModel_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            Termostat.ContentClasess.IEXTContent data = (Termostat.ContentClasess.IEXTContent)sender;
            // The sender is cast to IEXTContent, so these handlers may only be attached to content
            // objects that implement it.
            ErrorFlags[data.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }

        private void ScheduleModel_eHAS_Changed(object sender, UEPElementEventArgs eventArgs)
        {
            Termostat.ContentClasess.IEXTContent data = (Termostat.ContentClasess.IEXTContent)sender;
            ChangedFlags[data.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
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
                _HasChanged = value;
                // The field is set at once, but the section update and the notification are posted
                // to the main thread. A section with id 5 must exist in lSection, or First throws
                // inside that callback.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    var sectionVM = App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == 5).First();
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
                    var sectionVM = App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == 5).First();
                    sectionVM.HasError = _HasError;
                    OnPropertyChanged(() => HasError);
                });
            }
        }
        protected Boolean isitchanged()
        {
            // Returns true at the first set flag and false when every flag is false.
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
        /// <summary>
        /// BeginHH, BeginMM, EndnHH and EndMM are named views onto Values[0], [1], [2] and [3].
        /// Their setters replace the object in that slot and raise a change for the property.
        /// </summary>
        public Termostat.ContentClasess.IntContent BeginHH
        {
            get
            {
                return Values[0];
            }
            set
            {
                Values[0] = value;
                OnPropertyChanged(() => BeginHH);
            }
        }
        public Termostat.ContentClasess.IntContent BeginMM
        {

            get
            {
                return Values[1];
            }
            set
            {
                Values[1] = value;
                OnPropertyChanged(() => BeginMM);
            }
        }
        public Termostat.ContentClasess.IntContent EndnHH
        {

            get
            {
                return Values[2];
            }
            set
            {
                Values[2] = value;
                OnPropertyChanged(() => EndnHH);
            }
        }
        public Termostat.ContentClasess.IntContent EndMM
        {

            get
            {
                return Values[3];
            }
            set
            {
                Values[3] = value;
                OnPropertyChanged(() => EndMM);
            }
        }
    }
}
