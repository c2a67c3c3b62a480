/*
 * Holds the two editable operator settings, the access point and the name or password, as content
 * items in Values, and tracks a change flag and an error flag per item. Each item raises change
 * and error events whose handlers update its slot by ArrayIndex and recompute the aggregate
 * HasChanged and HasError. Those setters push the aggregate onto the section with id 1 of the
 * BarsMainVM resolved from App.container, on the main thread. SetPars loads values from a settings
 * dictionary and Clear restores defaults; both reset item history and all flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using UEventPools;
using Termostat.ContentClasess;
using Xamarin.Forms;
using Autofac;

namespace LorvaVik.ViewModels
{
    public  class APN_VM:BaseViewModel
    {
        /// <summary>
        /// One slot per item in Values, indexed by the item's ArrayIndex; must stay the same
        /// length as Values.
        /// </summary>
        public bool[] ErrorFlags;
        /// <summary>
        /// Indexed the same way as ErrorFlags; a true slot means that item differs from its
        /// baseline.
        /// </summary>
        public bool[] ChangedFlags;

        public IEXTContent[] Values;

        protected bool _HasChanged;
        protected bool _HasError;

        /// <summary>
        /// Sizes both flag arrays and Values and bounds the reset loops; onCreate fills exactly
        /// slots 0 and 1.
        /// </summary>
        private const int count = 2;

        #region Процедуры, обслуживающие итемы прибора  и нотификации

        /// <summary>
        /// Reads the "CGA" and "CGP" keys, resets each item to its value, then marks every item
        /// unchanged with truncated history so the loaded values become the new baseline.
        /// </summary>
        internal  void  SetPars (Dictionary<string, string> __Values)
        {
            CGA.ResetTo(Getparsvalue(__Values, "CGA"));
            CGP.ResetTo(Getparsvalue(__Values, "CGP"));
           
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged(); Values[i].TruncateHistory();
               
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        /// <summary>
        /// A missing key logs a warning and yields an empty string, since TryGetValue leaves sval
        /// null on a miss; an exception such as a null dictionary is swallowed and also yields "".
        /// For example " beeline " comes back as "beeline".
        /// </summary>
        internal string Getparsvalue(Dictionary<string, string> settingValues, string v)
        {
            string  sval = "";   // undefined

            try
            {
                if (!settingValues.TryGetValue(v, out sval))
                {
                    App.logger.Warn($"Параметр {v} не найден");
                }
            }
            catch
            {
                ;
            }

            return (sval ?? "").Trim ();
        }

        #endregion
        /// <summary>
        /// The arrays must be allocated before onCreate, which writes into Values.
        /// </summary>
        public APN_VM()
        {
            Title = LorvaVik.Properties.Resources.TITLE2;

            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];

            Values = new IEXTContent[count];

            onCreate();           
        }

        private void onCreate()
        {
            // The third constructor argument is the index used to set ErrorFlags and ChangedFlags,
            // so it must match the array slot.
            Values[0] = new CGAContent("internet.beeline.ru", "Точка доступа оператора", 0); 
            (Values[0] as CGAContent).OnlyOneStep = true;
            (Values[0] as CGAContent).eHAS_Changed += APN_VM_eHAS_Changed;
            (Values[0] as CGAContent).eHAS_Error += APN_VM_eHAS_Error;
            Values[1] = new CGPContent("beeline", "Имя (пароль):", 1);
            (Values[1] as CGPContent).OnlyOneStep = true;
            (Values[1] as CGPContent).eHAS_Changed += APN_VM_eHAS_Changed;
            (Values[1] as CGPContent).eHAS_Error += APN_VM_eHAS_Error;
        }

        /// <summary>
        /// Access point returns to its default string and the name to empty, then flags and history
        /// are reset as in SetPars.
        /// </summary>
        internal void Clear()
        {
            CGA.ResetTo("internet.beeline.ru"); 
            CGP.ResetTo("");
         
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged(); Values[i].TruncateHistory();
              
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }

        /// <summary>
        /// ArrayIndex picks the slot, and HasError is then recomputed over all slots, so one item
        /// clearing its error leaves HasError true while another still has one.
        /// </summary>
        private void APN_VM_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent iEXTContent = sender as IEXTContent;
            ErrorFlags[iEXTContent.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }

        private void APN_VM_eHAS_Changed(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent iEXTContent = sender as IEXTContent;

            ChangedFlags[iEXTContent.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);

            HasChanged = isitchanged();
        }

        /// <summary>
        /// Какие-то значения были изменены
        /// </summary>
        public bool HasChanged
        {
            // The section update and notification run later on the main thread; First throws if
            // BarsMainVM has no section with id 1.
            set
            {
                _HasChanged = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.container.Resolve<BarsMainVM>().lSection.Where (it=>it.id==1).First().HasChanged = _HasChanged;
                    OnPropertyChanged(() => HasChanged);
                });
            }
            get => _HasChanged;
        }

        public bool HasError
        {
            set {
                _HasError =  value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == 1).First().HasError = _HasError;
                    OnPropertyChanged(() => HasError);

                });
            }
            get => _HasError;
        }

        /// <summary>
        /// True as soon as any item's flag is set; false for an all-false array.
        /// </summary>
        protected bool isitchanged()
        {
            for (int i = 0; i < ChangedFlags.Length; i++)
            {
                if (ChangedFlags[i]) { return true;}
            }
            return false;
        }

        protected bool hasitError()
        {
            for (int i = 0; i < ErrorFlags.Length; i++)
            {
                if (ErrorFlags[i]) { return true; }
            }
            return false;
        }


        #region Параметры изделия

        /// <summary>
        /// Точка доступа оператора
        /// </summary>
        public CGAContent CGA
        {
            set { Values[0]=value; OnPropertyChanged(() => CGA); }
            // The as cast gives null if slot 0 holds anything other than a CGAContent.
            get => Values[0] as CGAContent;            
        }

        /// <summary>
        /// Имя (пароль) оператора
        /// </summary>
        public CGPContent CGP
        {
            set { Values[1] = value; OnPropertyChanged(() => CGP); }
            get => Values[1] as CGPContent;
        }

      
        #endregion

    }
}
