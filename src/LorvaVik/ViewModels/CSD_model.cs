/*
 * Holds five editable settings in Values, one BoolContent and four IntContent, with a changed flag
 * and an error flag for each slot. Each field raises eHAS_Changed or eHAS_Error. The handlers
 * store the flag at the field's ArrayIndex and recompute HasChanged or HasError as an OR over all
 * slots. Those setters post to the main thread, copy the result onto the BarsMainVM section whose
 * id is 9, and notify bindings. Clear and SetPars both reset every field, then make the reset
 * values the new baseline and zero both flag arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using LorvaVik.Properties;
using Termostat.ContentClasess;
using UEventPools;
using Xamarin.Forms;

namespace LorvaVik.ViewModels
{
    public class CSD_model : BaseViewModel
    {


        public bool[] ErrorFlags;
        public bool[] ChangedFlags;


        public IEXTContent[] Values;
        const int count = 5;
        protected bool _HasChanged;
        protected bool _HasError;
        /// <summary>
        /// The three arrays are sized before onCreate runs, because onCreate fills Values and the
        /// handlers index the flag arrays.
        /// </summary>
        public CSD_model()
        {
            Title = Properties.Resources.TITLE10;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];
            Values = new IEXTContent[count];

            onCreate();
        }




        private void onCreate()
        {

            // The last argument is the field's ArrayIndex. It must equal the slot index so that
            // the handlers set the right flag.
            Values[0] = new BoolContent(false, "Режим CSD ", "Выкл", "Вкл", 0);
            ((BoolContent)Values[0]).eHAS_Changed += CSD_model_eHAS_Changed;
            ((BoolContent)Values[0]).eHAS_Error += CSD_model_eHAS_Error;









            // Slots 1 to 4 are all IntContent, and the loop below relies on that cast.
            Values[1] = new IntContent(1, "Тип интерфейса", 1);
            ((IntContent)Values[1]).OnlyOneStep = true;
            Values[2] = new IntContent(9600, "Скорость", 2);
            ((IntContent)Values[2]).OnlyOneStep = true;
            Values[3] = new IntContent(0, "Проверка", 3);
            ((IntContent)Values[3]).OnlyOneStep = true;
            Values[4] = new IntContent(0, "Стоповые биты", 4);
            ((IntContent)Values[4]).OnlyOneStep = true;


            // Starts at 1 because slot 0 holds the BoolContent, which was already wired above with
            // its own cast.
            for (int i = 1; i < count; i++)
            {
                ((IntContent)Values[i]).eHAS_Changed += CSD_model_eHAS_Changed;
                ((IntContent)Values[i]).eHAS_Error += CSD_model_eHAS_Error;
            }



        }

        internal void Clear()
        {
            // Restores the same defaults onCreate uses: false, 1, 9600, 0 and 0.
            nCGG.ResetTo(false);
            RS.ResetTo(1);
            Baudrate.ResetTo(9600);
            Parity.ResetTo(0);
            Bitn.ResetTo(0);

            // After ResetTo, each field is marked unchanged and its history is truncated, so the
            // reset values become the new baseline. Both flag arrays are then cleared.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }




        /// <summary>
        /// sender must be one of the Values fields, and its ArrayIndex picks the slot. For example,
        /// an error on Baudrate (index 2) sets ErrorFlags[2]; HasError then stays true until all
        /// five flags are false again.
        /// </summary>
        private void CSD_model_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent it = (IEXTContent)sender;
            ErrorFlags[it.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }
        private void CSD_model_eHAS_Changed(object sender, UEventPools.UEPElementEventArgs eventArgs)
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
                // _HasChanged is set at once, but the section update and the notice run later on
                // the main thread and read the field then, so they see the latest value.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // First() throws InvalidOperationException if BarsMainVM has no section with
                    // id 9.
                    var te = App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == 9).First();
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
                    var te = App.container.Resolve<BarsMainVM>().lSection.Where(it => it.id == 9).First();
                    te.HasError = _HasError;
                    OnPropertyChanged(() => HasError);
                });

            }
        }


        /// <summary>
        /// Returns true at the first set flag. All flags false, including the state right after
        /// construction, gives false.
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
        /// These typed properties view fixed Values slots. A setter replaces the slot object, and
        /// the new object gets none of the handlers that onCreate attached.
        /// </summary>
        public BoolContent nCGG
        {
            get { return (BoolContent)Values[0]; }
            set
            {
                Values[0] = value;
                OnPropertyChanged(() => nCGG);
            }
        }

        public IntContent RS
        {
            get { return (IntContent)Values[1]; }
            set
            {
                Values[1] = value;
                OnPropertyChanged(() => RS);
            }
        }
        public IntContent Baudrate
        {
            get { return (IntContent)Values[2]; }
            set
            {
                Values[2] = value;
                OnPropertyChanged(() => Baudrate);
            }
        }
        public IntContent Parity
        {
            get { return (IntContent)Values[3]; }
            set
            {
                Values[3] = value;
                OnPropertyChanged(() => Parity);
            }
        }

        public IntContent Bitn
        {
            get { return (IntContent)Values[4]; }
            set
            {
                Values[4] = value;
                OnPropertyChanged(() => Bitn);
            }
        }


        /// <summary>
        /// parsvalue needs at least five entries in the order nCGG, RS, Baudrate, Parity, Bitn; a
        /// shorter list throws ArgumentOutOfRangeException.
        /// </summary>
        internal void SetPars(List<int> parsvalue)
        {
            // nCGG is on for any first value other than 1: 0 gives true and 1 gives false.
            nCGG.ResetTo(parsvalue[0] != 1);
            RS.ResetTo(parsvalue[1]);
            Baudrate.ResetTo(parsvalue[2]);
            Parity.ResetTo(parsvalue[3]);
            Bitn.ResetTo(parsvalue[4]);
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
