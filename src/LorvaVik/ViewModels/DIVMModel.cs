/*
 * Keeps the editable fields of one settings section, the one whose Section.id equals _ID, as four
 * content objects in Values, with parallel ErrorFlags and ChangedFlags arrays. The constructor
 * creates the fields and subscribes both handlers to each of them. Each field event writes its
 * flag slot, ORs the whole array and pushes the result through HasChanged or HasError to the
 * matching Section in the resolved BarsMainVM on the main thread. The SetPars methods load values
 * from a list of strings and Clear resets them to defaults. Each of these then marks every field
 * unchanged, truncates its history and zeroes both flag arrays.
 */
using System.Collections.Generic;
using System.Linq;
using LorvaVik.Views;
using Termostat.ContentClasess;
using UEventPools;
using Xamarin.Forms;
namespace LorvaVik.ViewModels
{
    public class DIVMModel : BaseViewModel
    {
        #region ipropmodel 

        /// <summary>
        /// One slot per field, written by the error handler at the sender's ArrayIndex; HasError is
        /// true while any slot is true.
        /// </summary>
        public bool[] ErrorFlags;
        /// <summary>
        /// One slot per field, written by the change handler; HasChanged is true while any slot is
        /// true.
        /// </summary>
        public bool[] ChangedFlags;
        /// <summary>
        /// Slots 0, 2 and 3 are also exposed through CI, smst and openclose, whose getters cast, so
        /// putting a different content type in those slots makes the getters throw
        /// InvalidCastException.
        /// </summary>
        public IEXTContent[] Values;
        /// <summary>
        /// Values, ErrorFlags and ChangedFlags share this length; each field's ArrayIndex must be
        /// below it.
        /// </summary>
        const int count = 4;

        #endregion
       
        #region proptoserv
        protected bool _HasChanged;
        protected bool _HasError;
        /// <summary>
        /// Compared with Section.id in BarsMainVM.lSection to pick the section whose flags mirror
        /// this model.
        /// </summary>
        public uint _ID = 7;
        #endregion

        #region cons
        public DIVMModel()
        {
            Title = Properties.Resources.TITLE8;
            ErrorFlags = new bool[count];
            ChangedFlags = new bool[count];
            Values = new IEXTContent[count];

            // Must run after the arrays are allocated, because it fills Values.
            onCreate();
        }
        #endregion

        #region inst
        void onCreate()
        {
            
            // The last constructor argument here is the slot number, 0 to 3, and the handlers
            // index the flag arrays by the sender's ArrayIndex.
            Values[0] = new IntContent(0, "Код НС: ", 0);
            ((IntContent)Values[0]).OnlyOneStep = true;
            ((IntContent)Values[0]).eHAS_Changed += DIVMModel_eHAS_Changed;
            ((IntContent)Values[0]).eHAS_Error += DIVMModel_eHAS_Error;

            Values[1] = new BoolContent(false, "SMS", "Выкл", "Вкл", "", 1);
            ((BoolContent)Values[1]).eHAS_Changed += DIVMModel_eHAS_Changed;
            ((BoolContent)Values[1]).eHAS_Error += DIVMModel_eHAS_Error;

            Values[2] = new SMSAllertContent("", "Текст SMS", 2);
            ((SMSAllertContent)Values[2]).eHAS_Changed += DIVMModel_eHAS_Changed;
            ((SMSAllertContent)Values[2]).eHAS_Error += DIVMModel_eHAS_Error;
            ((SMSAllertContent)Values[2]).OnlyOneStep = true;
            
            Values[3] = new BoolContent(false, "SMS по событию", "размыкание", "замыкание", "",3);
            ((BoolContent)Values[3]).eHAS_Changed += DIVMModel_eHAS_Changed;
            ((BoolContent)Values[3]).eHAS_Error += DIVMModel_eHAS_Error;
        }

        #endregion
        
        #region func
        internal void Clear()
        {
            // The typed fields go back to 0, empty text and false; the flags are then zeroed
            // directly, so HasChanged and HasError keep their last values until the next field
            // event.
            CI.ResetTo(0);
            smst.ResetTo("");
            openclose.ResetTo(false);
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();                
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }
        /// <summary>
        /// The sender's ArrayIndex picks the flag slot; any single field in error puts the whole
        /// section in error.
        /// </summary>
        private void DIVMModel_eHAS_Error(object sender, UEPElementEventArgs eventArgs)
        {
            IEXTContent p_ = (IEXTContent)sender;
            ErrorFlags[p_.ArrayIndex] = UEPElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            HasError = hasitError();
        }

        /// <summary>
        /// Same pattern as the error handler: if slot 2 reports true and then false while slot 0 is
        /// still true, HasChanged stays true.
        /// </summary>
        private void DIVMModel_eHAS_Changed(object sender, UEPElementEventArgs eventArgs)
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
                _HasChanged = value;
                // The backing field is set at once, so the getter already returns the new value,
                // while the Section update and the notification are queued to the UI thread. If no
                // section has this _ID, only the notification is raised.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Section FirstOrDefault = Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == _ID).FirstOrDefault();
                    if (FirstOrDefault != null)
                    {
                        FirstOrDefault.HasChanged = _HasChanged;
                    }
                    OnPropertyChanged(() => HasChanged);
                });
            }
        }

        public bool HasError
        {
            get { return _HasError; }
            set
            {
                _HasError = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Any exception from resolving the container or searching lSection is
                    // swallowed, so the HasError notification still fires.
                    try
                    {
                        Section FirstOrDefault = Autofac.ResolutionExtensions.Resolve<BarsMainVM>(App.container).lSection.Where(it => it.id == _ID).FirstOrDefault();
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

        /// <summary>
        /// Returns true on the first set slot; all false gives false.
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
        public IntContent CI
        {
            // An object assigned through this setter is not subscribed to the change and error
            // handlers, unlike those created in onCreate.
            get => (IntContent)Values[0]; set
            {
                Values[0] = value;
                OnPropertyChanged(() => CI);
            }
        }
        public SMSAllertContent smst
        {
            get => (SMSAllertContent)Values[2]; set
            {
                Values[2] = value;
                OnPropertyChanged(() => smst);
            }
        }
        public BoolContent openclose
        {
            get => (BoolContent)Values[3]; set
            {
                Values[3] = value;
                OnPropertyChanged(() => openclose);
            }
        }

        #endregion

        #region parsing

        internal void SetPars(List<string> inputValues)
        {
            int parselem1 = 0;
            try
            {
                // int.TryParse leaves 0 on non-numeric text; a list too short for this index
                // throws at the indexer, which the catch absorbs, so the value stays 0.
                int.TryParse(inputValues[0], out parselem1);
            }
            catch
            {
            }
            CI.ResetTo(parselem1);
            //openclose
            int parselem2 = 0;
            try
            {
                int.TryParse(inputValues[1], out parselem2);
            }
            catch
            {
            }
            // Only a value that parses to 1 gives true; "0", "2", empty or non-numeric text gives
            // false.
            openclose.ResetTo(parselem2 == 1 ? true : false);

            
            // This index read has no try, so a list with fewer than three items throws out of the
            // method.
            smst.ResetTo(inputValues[2]);

            // Resetting state after loading makes the loaded values the unchanged baseline, so the
            // section starts with no changed or error flags.
            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }


        /// <summary>
        /// Reads indices 3 to 5; for example ["a","b","c","12","1","hi"] gives CI 12, openclose
        /// true and smst "hi".
        /// </summary>
        internal void SetPars2(List<string> inputValues)
        {
            int parselem1 = 0;
            try
            {
                int.TryParse(inputValues[3], out parselem1);
            }
            catch
            {
            }
            CI.ResetTo(parselem1);
            //openclose
            int parselem2 = 0;
            try
            {
                int.TryParse(inputValues[4], out parselem2);
            }
            catch
            {
            }
            openclose.ResetTo(parselem2 == 1 ? true : false);

            
            smst.ResetTo(inputValues[5]);

            for (int i = 0; i < count; i++)
            {
                Values[i].Unchanged();
                Values[i].TruncateHistory();
                ChangedFlags[i] = false;
                ErrorFlags[i] = false;
            }
        }



        /// <summary>
        /// Reads the same indices, 0 to 2, as SetPars and resets state in the same way.
        /// </summary>
        internal void SetPars1(List<string> inputValues)
        {
            int parselem1 = 0;
            try
            {
                int.TryParse(inputValues[0], out parselem1);
            }
            catch
            {
            }
            CI.ResetTo(parselem1);

            int parselem2 = 0;
            try
            {
                int.TryParse(inputValues[1], out parselem2);
            }
            catch
            {
            }
            openclose.ResetTo(parselem2 == 1 ? true : false);

            smst.ResetTo(inputValues[2]);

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
