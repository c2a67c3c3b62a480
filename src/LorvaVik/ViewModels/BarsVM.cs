/*
 * Gathers the settings sections into one object, creating each in the constructor, so callers can
 * ask whether any section reports an error and reset every section with one call. Each field is a
 * section view model that owns its own values and flags; this class only passes calls on to them.
 */
using App2.ViewModels;
using LorvaVik.Properties;
using LorvaVik.ViewModels.Sections;
using System;
using Xamarin.Forms;

namespace LorvaVik.ViewModels
{
    public class BarsVM : BaseModel
    {
        public adminVM AdminVM;
        public ScheduleModel scheduleModel;
        public TimsModel timsModel;
        public smsmModel Smsm;
        public DIVMModel DI;
        public DIVMModel DI2;
        public ChannalVM CH1;
        public ChannalVM CH2;
        public APN_VM APN;
        public CSD_model CSD;
        public DateTime_VM DT;
        public PriorityModel PM;
        public BarsVM()
        {
            AdminVM = new adminVM();
            scheduleModel = new ScheduleModel();
            timsModel = new TimsModel();
            Smsm = new smsmModel();
            DI = new DIVMModel();
            DI2 = new DIVMModel();
            // DI2 has the same type as DI but gets its own _ID and title here, which tells the two
            // apart; DI keeps what the DIVMModel constructor sets.
            DI2._ID = 11;
            DI2.Title = Properties.Resources.TITLE12;
            CH1 = new ChannalVM();
            CH2= new ChannalVM();
            // CH2 is likewise given its own title and _ID, while CH1 keeps what ChannalVM sets.
            CH2.Title = Properties.Resources.TITLE4;
            CH2._ID = 3;
            APN= new APN_VM();
            CSD =new CSD_model();
            DT = new DateTime_VM();
            PM = new PriorityModel();
        }
        public bool GetHasError()
        {
            Boolean haserror = false;

            // Non-short-circuit OR, so every section's HasError getter runs. DT is not in this
            // list.
            haserror = haserror |
            AdminVM.HasError |
            scheduleModel.HasError |
            timsModel.HasError |
            Smsm.HasError |
            DI.HasError |
            DI2.HasError |
            CH1.HasError |
            CH2.HasError |
            APN.HasError |
            CSD.HasError |
            PM.HasError;

            return haserror;
        }


        /// <summary>
        /// Resets each section to its defaults.
        /// </summary>
        internal void Clear()
        {
            // Unlike GetHasError, this also covers DT.
            AdminVM.Clear();
            scheduleModel.Clear();
            timsModel.Clear();
            Smsm.Clear();
            DI.Clear();
            DI2.Clear();
            CH1.Clear();
            CH2.Clear();
            APN.Clear();
            CSD.Clear();
            DT.Clear();
            PM.Clear();
        }
    }
}
