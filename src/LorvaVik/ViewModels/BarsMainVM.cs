/*
 * Drives a device screen through replies that App.mainQueue publishes on MessagingCenter. The
 * argument constructor or Restart subscribes the handlers and starts the queue. The read replies
 * (connect, base, SPD, sum, time, CA1) are checked, stored and shown as steps in one progress
 * dialog, and OnJobCA1 parses the stored blocks through ParamParaser into the BarsVM sub-models.
 * Writing chains its handlers: each write reply unsubscribes its own handler and subscribes the
 * next, and the last one starts a fresh read. Ping replies set the signal strength and the section
 * flags, and restart the queue timer while needsteps stays true. Shared state is the dialog,
 * commandnum, the stored reply strings and the static IsDialogPresent flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using App2;
using Autofac;
using LorvaVik.Models;
using LorvaVik.Properties;
using LorvaVik.Queues;
using LorvaVik.Resources.Styles;
using EventPoolEnum;
using Xamarin.Forms;
using NLog;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace LorvaVik.ViewModels
{
    public class BarsMainVM : BaseViewModel
    {
        /// <summary>
        /// Titles for the progress dialog. TRYCASE is the prefix OnTryCount uses when commandnum
        /// matches none of its cases.
        /// </summary>
        public const string READ_1 = "Подключение";
        public const string READ_2 = "Чтение настроек ";
        public const string READ_3 = "Чтение текущего времени";
        public const string WRITE_1 = "Запись настроек ";
        public const string WRITE_2 = "Синхронизация времени";
        public const string TRYCASE = "Попытка №";

        /// <summary>
        /// Parser for the device replies. Create replaces it, so a new model detection in
        /// OnJobConnect also drops anything parsed before.
        /// </summary>
        private ParamParaser paramP;
        /// <summary>
        /// Model flags taken from the connect reply in OnJobConnect. They choose the section list
        /// in Create, the parse mode in OnJobCA1, the model string in GetModel and the optional
        /// lines in CreateBlock1 and CreateBlock4.
        /// </summary>
        public bool R1;
        public bool AC;
        /// <summary>
        /// Number of the last finished read or write step. OnTryCount uses it to choose the retry
        /// title: 1–4 are read steps 2/5–5/5, 5 is the clock read and 6–9 are write steps 1/4–4/4.
        /// </summary>
        private int commandnum;
        /// <summary>
        /// Raw clock reply stored by OnReadTime_2. OnJobCA1 parses it again later in the same read.
        /// </summary>
        private string time;
        /// <summary>
        /// Raw replies of the read steps, kept until OnJobCA1 passes all four to paramP together.
        /// Clear sets them to null.
        /// </summary>
        private string MainSettings;
        private string SPDSettings;
        private string RsumSettings;
        private string CA1Settings;
        /// <summary>
        /// The one progress dialog shared by all handlers. Each new operation replaces it, and the
        /// handlers change its Title or hide it through CloseDialog.
        /// </summary>
        private IProgressDialog dialog;
        private JobConnect ConnectioJ;

        private string _Header;
        public string Header
        {
            get => _Header; set
            {
                _Header = value;
                OnPropertyChanged(() => Header);
            }
        }
        /// <summary>
        /// Scales the raw ping value into SignalStrength and sets the TypeofSignal thresholds. For
        /// example, a raw value of 10 gives (int)(10 * 3.2258065) = 32.
        /// </summary>
        private float coef = 3.2258065f;
        /// <summary>
        /// Builds the base section list only. It subscribes to nothing, starts no queue and opens
        /// no dialog, so dialog stays null until Connect_2, Restart or a command creates one.
        /// </summary>
        public BarsMainVM()
        {
            Create();
            isConnect = false;
            App.mainQueue.needsteps = false;
            Pingactiv = false;
        }
        private object _arg;


        bool _isConnect;
        /// <summary>
        /// Resets the screen after a session. It dereferences dialog, so a dialog must exist. It
        /// can look up sections 2 and 3 directly because Create always adds both. Unsubscribe comes
        /// last, so no reply handler runs on the reset state.
        /// </summary>
        public void Clear()
        {
            if (dialog.IsShowing)
                dialog.Hide();
            dialog.Dispose();
            Title = "Bars02_";
            Header = "Bars02_";
            lSection.Where(it => it.id == 2).FirstOrDefault().HasEarth = false;
            lSection.Where(it => it.id == 3).FirstOrDefault().HasEarth = false;
            foreach (Section section in lSection)
            {
                section.HasChanged = false;
                section.HasError = false;
            }
            App.container.Resolve<BarsVM>().Clear();
            MainSettings = null;
            RsumSettings = null;
            SPDSettings = null;
            CA1Settings = null;
            App.mainQueue.needsteps = false;
            IsDialogPresent = false;
            DialogPresent = true;
            Unsubscribe();
        }
        /// <summary>
        /// Set true only by a good ping reply, and set false by failures, connection breaks and
        /// ontimerStop. rpComm and wpComm refuse to send anything while it is false.
        /// </summary>
        public bool isConnect
        {
            get => _isConnect;
            set
            {
                _isConnect = value;
                OnPropertyChanged(() => isConnect);
            }
        }
        /// <summary>
        /// Removes every handler this view model can hold, including the write and time events that
        /// only the command handlers register. Each call sits in its own try so that one failure
        /// does not skip the rest.
        /// </summary>
        void Unsubscribe()
        {
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobConnect.ToString()); } catch { }


            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobBase.ToString()); } catch { }


            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobSPD.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobRsum.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobCA1.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobPing.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object>(this, EventPoolAllowedEvents.ConnetionBreak.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobWBase.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobWSPD.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobWSum.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobWCA1.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object>(this, EventPoolAllowedEvents.ConnetionBreak.ToString()); } catch { }

            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobTime.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobTime1.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobTime_2.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobTime3.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobConnectOnly.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobConnectOnly.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, int>(this, EventPoolAllowedEvents.TryCount.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobWTime.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobPing_2.ToString()); } catch { }
            try { MessagingCenter.Unsubscribe<object>(this, EventPoolAllowedEvents.CloseDialog.ToString()); } catch { }
        }
        /// <summary>
        /// Unsubscribing first means that calling this again, as Restart does, leaves one handler
        /// per message instead of stacking them. The write-step events are not registered here;
        /// wpComm and the write handlers add them one at a time.
        /// </summary>
        void Subscribe()
        {
            Unsubscribe();
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobConnect.ToString(), OnJobConnect);

            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobBase.ToString(), OnJobBase);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobRsum.ToString(), OnJobRsum);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobCA1.ToString(), OnJobCA1);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobPing.ToString(), OnJobPing);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobPing_2.ToString(), OnJobPing_2);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobSPD.ToString(), OnJobSPD);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobTime1.ToString(), OnReadTime);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobTime3.ToString(), OnReadTime_2);
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobConnectOnly.ToString(), OnJobConnectOnly);

            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobWTime.ToString(), OnWriteTime);
            MessagingCenter.Subscribe<object>(this, EventPoolAllowedEvents.ConnetionBreak.ToString(), OnConnetionBreak);
            MessagingCenter.Subscribe<object, int>(this, EventPoolAllowedEvents.TryCount.ToString(), OnTryCount);
            MessagingCenter.Subscribe<object>(this, EventPoolAllowedEvents.CloseDialog.ToString(), OnCloseDialog);
        }
        void OnCloseDialog(object obj)
        {
            CloseDialog(dialog, false);
        }
        /// <summary>
        /// Shows the retry count from the queue under the title of the step that follows the last
        /// finished one. For example, after OnJobBase sets commandnum to 1, a retry count of 3
        /// shows "Чтение настроек : 2/5 Попытка №3".
        /// </summary>
        private void OnTryCount(object arg1, int arg2)
        {
            switch (commandnum)
            {
                case 1:
                    dialog.Title = "Чтение настроек : 2/5 Попытка №" + arg2.ToString();
                    break;
                case 2:
                    dialog.Title = "Чтение настроек : 3/5 Попытка №" + arg2.ToString();
                    break;
                case 3:
                    dialog.Title = "Чтение настроек : 4/5 Попытка №" + arg2.ToString();
                    break;
                case 4:
                    dialog.Title = "Чтение настроек : 5/5 Попытка №" + arg2.ToString();
                    break;
                case 5:
                    dialog.Title = "Чтение текущего времени Попытка №" + arg2.ToString();
                    break;
                case 6:
                    dialog.Title = "Запись настроек 1/4 Попытка №" + arg2.ToString();
                    break;
                case 7:
                    dialog.Title = "Запись настроек 2/4 Попытка №" + arg2.ToString();
                    break;
                case 8:
                    dialog.Title = "Запись настроек 3/4 Попытка №" + arg2.ToString();
                    break;
                case 9:
                    dialog.Title = "Запись настроек 4/4 Попытка №" + arg2.ToString();
                    break;
                default:
                    try
                    {
                        dialog.Title = TRYCASE + arg2.ToString();
                    }
                    catch { }
                    break;
            }
        }
        /// <summary>
        /// Starts a link check only, with no settings read. ConnectOnly's reply arrives in
        /// OnJobConnectOnly, which asks the queue for a ping.
        /// </summary>
        public void Connect_2()
        {
            isConnect = false;
            dialog = UserDialogs.Instance.Loading(READ_1, null, null, true);
            App.mainQueue.needsteps = false;
            App.mainQueue.StopTimer();
            App.mainQueue.ConnectOnly(_arg);
        }

        private void OnJobConnectOnly(object arg1, string arg2)
        {
            App.mainQueue.StopTimer();
            dialog.Title = "Уровень связи";
            App.mainQueue.GetPing(null);
        }


        /// <summary>
        /// Handles the clock-write reply. An empty reply or one not starting with "#Y" closes the
        /// dialog and throws. A good reply is passed on unchanged as a JobTime2 message.
        /// </summary>
        private void OnWriteTime(object arg1, string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);

                App.logger.Debug($"Запись прервана");
                throw new InvalidOperationException("Break Запись");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                ontimerStop();
                App.logger.Debug($"Запись прервана");
                throw new InvalidOperationException("Break Запись");
            }
            App.logger.Info($"Запись времени окончена");

            MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobTime2.ToString(), arg);
        }
        /// <summary>
        /// Reply to JobTime1. It sets the displayed device time only when the reply contains "#Y;",
        /// but it sets needsteps to true either way, so periodic polling can resume.
        /// </summary>
        private void OnReadTime(object arg1, string res)
        {
            App.logger.Trace("JobReadTime Header");
            var bm = App.container.Resolve<BarsVM>();
            if (res.Contains("#Y;"))
            {
                bm.DT.Dtime = paramP.TimePars(res);
                App.logger.Trace($"Time set");
            }
            else
            {
                App.logger.Warn($"DateTime res={res}");
            }
            App.mainQueue.needsteps = true;
        }
        /// <summary>
        /// Last write step. It unsubscribes its own handler first, so a repeated reply cannot run
        /// it twice. After a good "#Y" reply it starts a full read of the device again through p4
        /// on a worker thread.
        /// </summary>
        private void OnWriteCA1(object arg1, string arg)
        {
            var pr = true;
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWCA1.ToString()); } catch { }

            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                pr = false;
                ontimerStop();
                App.logger.Debug($"Write CA1 Break");
                throw new InvalidOperationException("Write CA1 Break");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                pr = false;
                ontimerStop();
                App.logger.Debug($"Write CA1 Break");
                throw new InvalidOperationException("Write CA1 Break");
            }
            App.logger.Info($"Write CA1 End");
            if (pr)
            {
                Task.Run(() => p4(arg));
            }
        }
        /// <summary>
        /// Third write step. On a "#Y" reply it moves the dialog to 4/4, sets commandnum 9 for
        /// retry titles and registers OnWriteCA1 for the next reply. It sends nothing itself.
        /// </summary>
        private void OnWriteSUM(object arg1, string arg)
        {
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSum.ToString()); } catch { }
            var pr = true;
            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                pr = false;
                ontimerStop();
                App.logger.Debug($"Write SUM Break");
                throw new InvalidOperationException("Write SUM Break");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                pr = false;
                ontimerStop();
                App.logger.Debug($"Write SUM Break");
                throw new InvalidOperationException("Write SUM Break");
            }
            App.logger.Info($"Write SUM End");
            if (pr)
            {
                dialog.Title = "Запись настроек : 4/4";
                commandnum = 9;


                App.mainQueue.needsteps = false;
                try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWCA1.ToString()); } catch { }

                MessagingCenter.Subscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWCA1.ToString(), OnWriteCA1);
            }
        }
        /// <summary>
        /// Second write step. It follows the same pattern as OnWriteSUM: it removes itself, checks
        /// the reply, then registers OnWriteSUM and moves the dialog to 3/4 with commandnum 8.
        /// </summary>
        private void OnWriteSPD(object arg1, string arg)
        {
            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSPD.ToString()); } catch { }

            var pr = true;
            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                pr = false;
                ontimerStop();
                App.logger.Debug($"Write SPD Break");
                throw new InvalidOperationException("Write SPD Break");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                pr = false;
                ontimerStop();
                App.logger.Debug($"Write SPD Break");
                throw new InvalidOperationException("Write SPD Break");
            }
            App.logger.Info($"Write SPD End");
            if (pr)
            {
                dialog.Title = "Запись настроек : 3/4";
                commandnum = 8;
                App.mainQueue.needsteps = false;
                try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSum.ToString()); } catch { }

                MessagingCenter.Subscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSum.ToString(), OnWriteSUM);
            }
        }
        /// <summary>
        /// First write step, registered by wpComm before SetBase is sent. Any reply that is empty
        /// or does not start with "#Y" ends the chain: the dialog closes, ontimerStop marks the
        /// link down, and the handler throws.
        /// </summary>
        private void OnWriteCA0(object arg1, string arg)
        {
            App.logger.Debug($"Write CA0 Breaking");

            try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWBase.ToString()); } catch { }
            var pr = true;
            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Write CA0 Break");
                ontimerStop();
                pr = false;
                throw new InvalidOperationException("Write CA0 Break");

            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Write CA0 Break");
                ontimerStop();
                pr = false;
                throw new InvalidOperationException("Write CA0 Break");
            }
            App.logger.Info($"Write CA0 End");
            if (pr)
            {
                dialog.Title = "Запись настроек : 2/4";
                commandnum = 7;
                App.mainQueue.needsteps = false;
                try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSPD.ToString()); } catch { }

                MessagingCenter.Subscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSPD.ToString(), OnWriteSPD);
            }

        }



        /// <summary>
        /// Reads the device clock. commandnum 5 gives the retry title "Чтение текущего времени".
        /// </summary>
        async void Wtime()
        {
            dialog.Title = READ_3;
            commandnum = 5;
            App.mainQueue.needsteps = false;

            App.mainQueue.GetTime();
        }
        /// <summary>
        /// Restarts the read sequence after a write at the base-settings step. It uses the stored
        /// _arg, not the reply it receives.
        /// </summary>
        async void p4(string arg)
        {
            dialog.Title = "Чтение настроек : 2/5";
            commandnum = 1;
            App.mainQueue.needsteps = false;
            App.mainQueue.GetBase(_arg);
        }

        /// <summary>
        /// Main entry point. Subscribing before mainQueue.Start keeps the first replies from being
        /// missed. The dialog opened here stays in use through the read steps until OnJobPing_2 or
        /// a failure closes it.
        /// </summary>
        public BarsMainVM(object arg)
        {
            _arg = arg;

            Create();
            Subscribe();
            isConnect = false;

            dialog = UserDialogs.Instance.Loading("Чтение настроек 1/5", null, null, true);
            App.mainQueue.Start(arg);
            App.mainQueue.needsteps = false;
            Pingactiv = false;
        }
        /// <summary>
        /// Starts a new read cycle on this instance with a new argument. It does not call Create,
        /// so the section list and paramP stay as they were until OnJobConnect rebuilds them.
        /// </summary>
        public void Restart(object arg)
        {
            _arg = arg;
            Subscribe();
            dialog = UserDialogs.Instance.Loading("Чтение настроек 1/5", null, null, true);
            App.mainQueue.Start(arg);
            App.mainQueue.needsteps = false;
        }
        ICommand _ReadPressCommand;
        ICommand _WritePressCommand;


        public ICommand ReadPressCommand
        {
            get
            {
                return _ReadPressCommand ?? (_ReadPressCommand = new Command(rpComm));
            }
        }
        public ICommand WritePressCommand
        {
            get
            {
                return _WritePressCommand ?? (_WritePressCommand = new Command(wpComm));
            }
        }


        /// <summary>
        /// Re-reads the settings after the user confirms, provided the link is up. It skips the
        /// connect step and starts at the base read, so the dialog opens at 2/5. Stopping the timer
        /// first keeps a ping from running during the read.
        /// </summary>
        async void rpComm(object item)
        {
            var res = await App.container.Resolve<IMessageBoxService>().ShowAlert("Чтение данных", "Произвести повторное чтение настроек?", "Да", "Нет");

            if (res == false) return;

            if (!isConnect)
            {
                await App.container.Resolve<IMessageBoxService>().ShowAlert("", "Подключение отсутствует. Запрос отклонён.", "Принять");
                return;
            }
            App.logger.Debug($"Чтение настроек Timer Stop " + _arg?.ToString());
            App.mainQueue.StopTimer();
            App.mainQueue.Arg = _arg;
            dialog = UserDialogs.Instance.Loading("Чтение настроек 2/5", null, null, true);
            commandnum = 1;
            App.mainQueue.needsteps = false;
            App.mainQueue.GetBase(_arg);
        }

        /// <summary>
        /// Static flag that OnJobPing checks, so ping replies are ignored while a write is running.
        /// wpComm sets it; CloseDialog and Clear reset it.
        /// </summary>
        public static bool IsDialogPresent = false;
        bool _DialogPresent;

        /// <summary>
        /// The setter posts to the UI thread, so the value changes and the change notice fires
        /// later, not at the moment of assignment.
        /// </summary>
        public bool DialogPresent
        {
            get
            {
                return _DialogPresent;
            }
            set
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _DialogPresent = value;
                    OnPropertyChanged(() => DialogPresent);
                });
            }
        }


        /// <summary>
        /// Blocks the write when BarsVM reports errors, before even asking for confirmation. It
        /// then stops the timer, sets IsDialogPresent so ping replies are ignored, and registers
        /// OnWriteCA0 before SetBase is sent, so the first reply cannot arrive before its handler
        /// exists.
        /// </summary>
        async void wpComm(object item)
        {



            if (App.container.Resolve<BarsVM>().GetHasError())
            {
                await App.container.Resolve<IMessageBoxService>().ShowAlert("Запись данных", "Настройки содержат ошибки.\nЗапись невозможна.", "Отмена");
                return;
            }
            var res = await App.container.Resolve<IMessageBoxService>().ShowAlert("Запись данных", "Записать настройки прибора?", "Да", "Нет");
            if (res == false) return;

            if (!isConnect)
            {
                await App.container.Resolve<IMessageBoxService>().ShowAlert("", "Подключение отсутствует. Запрос отклонён.", "Принять");
                return;
            }
            commandnum = 6;
            App.logger.Debug($"needsteps = false");
            App.mainQueue.needsteps = false;
            App.logger.Debug($"Записать настройки Timer Stop");
            App.mainQueue.StopTimer();

            DialogPresent = false;
            IsDialogPresent = true;
            dialog = UserDialogs.Instance.Loading("Запись настроек 1/4", null, null, true);
            App.logger.Debug($"Первый блок");
            try
            {
                try { MessagingCenter.Unsubscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWBase.ToString()); } catch { }

                MessagingCenter.Subscribe<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWBase.ToString(), OnWriteCA0);
                App.mainQueue.SetBase("_");
            }
            catch (Exception ex)
            {
                App.logger.Error(ex, "Первый блок error");
            }
        }

        /// <summary>
        /// Periodic poll answer. It restarts the timer only when needsteps is still true at the
        /// end. Any failure clears needsteps, which stops polling.
        /// </summary>
        private void OnJobPing(object arg1, string res)
        {
            // Stopping the timer first means a poll restarts only through the needsteps check at
            // the end.
            App.mainQueue.StopTimer();
            if (IsDialogPresent) return;
            var bm = App.container.Resolve<BarsVM>();
            App.logger.Trace($"Ping ");
            // The header shows the device serial when the parser has a BSN value. A null parser
            // throws here, before the try block, so the catch does not reset the state.
            if (paramP != null)
            {
                var dout = paramP.Getparsvalue("BSN");
                if (!string.IsNullOrEmpty(dout))
                {

                    Header = "Bars02_" + dout;
                }
            }
            else
            {
                App.logger.Warn($"Ping NO PARAMS");
                throw new InvalidOperationException("Ping NO PARAMS ");
            }
            try
            {
                if (res.Contains("#Y;"))
                {
                    int ss = 0;
                    bool serv1 = false;
                    bool serv2 = false;

                    paramP.Pingpars(res, out ss, out serv1, out serv2);

                    // Example: a raw value of 20 gives (int)(20 * 3.2258065) = 64, which
                    // TypeofSignal puts in class 2.
                    var ires = (int)(ss * coef);
                    SignalStrength = ires;
                    Pingactiv = false;
                    // The connected state and the two channel flags are set on the UI thread. This
                    // handler may therefore finish and restart the timer before those values are
                    // shown.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        isConnect = true;
                        bm.DT.SignalStrength = SignalStrength;
                        bm.DT.Pingactiv = false;
                        App.logger.Trace($"Уровень Сигнала {ires}\r\nканал 1 {serv1}\r\nканал 2 {serv2}");
                        lSection.Where(it => it.id == 2).FirstOrDefault().HasEarth = serv1;
                        lSection.Where(it => it.id == 3).FirstOrDefault().HasEarth = serv2;
                    });

                }
                else
                {
                    Pingactiv = false;
                    isConnect = false;
                    bm.DT.SignalStrength = 0;
                    SignalStrength = 0;
                    bm.DT.Pingactiv = false;
                    App.mainQueue.needsteps = false;
                    App.logger.Error($"Ping_" + res);
                    // This throw lands in the catch below, which resets the state again and returns.
                    throw new InvalidOperationException("Ping_ ");
                }
                App.logger.Debug($"needsteps  " + App.mainQueue.needsteps);
            }
            catch
            {
                SignalStrength = 0;
                isConnect = false;
                bm.DT.SignalStrength = 0;
                App.mainQueue.needsteps = false;
                App.logger.Error($"Ping " + res);
                return;
            }
            if (App.mainQueue.needsteps)
                App.mainQueue.startTimer();
        }
        /// <summary>
        /// Marks the link as down and stops polling. It does not hide the dialog; the callers do
        /// that through CloseDialog.
        /// </summary>
        protected void ontimerStop()
        {
            isConnect = false;
            App.container.Resolve<BarsVM>().DT.SignalStrength = 0;
            SignalStrength = 0;
            App.mainQueue.needsteps = false;
        }
        /// <summary>
        /// Handles the identification reply. The checks run from the most specific model string to
        /// the plain one, because "BARS-2020" is also contained in the R1 and AC strings and would
        /// otherwise catch them. Each match sets the flags, rebuilds the sections for that model
        /// and starts the base read on a worker thread. Anything else sends ConnetionBreak.
        /// </summary>
        public void OnJobConnect(object arg1, object arg2)
        {
            void lSectionclear()
            {
                lSection.Clear();
            }
            try
            {
                string res = arg2 as string;

                if (string.IsNullOrEmpty(res))
                {


                    MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnetionBreak.ToString());
                    return;
                }



                if (res.Contains("BARS-2020R1"))
                {
                    R1 = true;
                    AC = false;
                    lSectionclear();
                    Create();

                    OnPropertyChanged(() => lSection);
                    Task.Run(() => GetBase(_arg));
                }
                else if (res.Contains("BARS-2020AC"))
                {
                    R1 = false;
                    AC = true;
                    lSectionclear();
                    Create();
                    OnPropertyChanged(() => lSection);
                    Task.Run(() => GetBase(_arg));
                }
                else if (res.Contains("BARS-2020"))
                {
                    R1 = false;
                    AC = false;
                    lSectionclear();
                    Create();
                    Task.Run(() => GetBase(_arg));
                    OnPropertyChanged(() => lSection);
                }
                else
                {
                    MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnetionBreak.ToString());
                }
            }
            catch
            {
                MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnetionBreak.ToString());
            }
        }
        /// <summary>
        /// Clears needsteps before the request, so a ping reply arriving during the read does not
        /// restart the timer.
        /// </summary>
        async void GetBase(object __arg)
        {
            App.mainQueue.needsteps = false;

            App.mainQueue.GetBase(__arg);
        }
        /// <summary>
        /// Stores the base-settings block. commandnum 1 and the 2/5 title mark the SPD read as the
        /// next step.
        /// </summary>
        private void OnJobBase(object arg1, string arg)
        {
            commandnum = 1;

            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read CA0 Break " + arg);
                ontimerStop();
                throw new InvalidOperationException("Read CA0 Break");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read CA0 Break " + arg);
                ontimerStop();
                throw new InvalidOperationException("Read CA0 Break");
            }
            App.logger.Info($"Read CA0 End");
            MainSettings = arg;
            dialog.Title = "Чтение настроек : 2/5";
        }
        /// <summary>
        /// Stores the SPD block. commandnum 2 and the 3/5 title point to the sum read as the next
        /// step.
        /// </summary>
        private void OnJobSPD(object arg1, string arg)
        {
            try
            {
                App.logger.Debug("Read SPD  OnJobSPD " + arg);
            }
            catch
            {

            }
            commandnum = 2;
            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read SPD Break " + arg);
                ontimerStop();
                throw new InvalidOperationException("Read SPD Break");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read SPD Break " + arg);
                ontimerStop();
                throw new InvalidOperationException("Read SPD Break");
            }
            App.logger.Info($"Read SPD End");
            SPDSettings = arg;
            dialog.Title = "Чтение настроек : 3/5";
        }
        /// <summary>
        /// Stores the sum block. On an empty reply this handler closes the dialog and throws
        /// without calling ontimerStop, so isConnect and needsteps are left as they were.
        /// </summary>
        private void OnJobRsum(object arg1, string arg)
        {
            commandnum = 3;
            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read SUM Break");
                throw new InvalidOperationException("Read SUM Break");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read SUM Break " + arg);
                ontimerStop();
                throw new InvalidOperationException("Read SUM Break");
            }
            App.logger.Info($"Read SUM End ");

            dialog.Title = "Чтение настроек : 4/5";
            RsumSettings = arg;
        }
        /// <summary>
        /// Stores the clock reply in time for OnJobCA1. It also shows the time at once when the
        /// reply contains "#Y;".
        /// </summary>
        private void OnReadTime_2(object arg1, string arg)
        {
            commandnum = 4;
            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read Time Break " + arg);
                ontimerStop();
                throw new InvalidOperationException("Read Time Break");
            }
            if (!arg.StartsWith("#Y"))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read Time Break " + arg);
                ontimerStop();
                throw new InvalidOperationException("Read Time Break");
            }
            App.logger.Info($"Read Time End");
            App.logger.Trace("JobReadTime Header");
            time = arg;
            string res = arg;
            var bm = App.container.Resolve<BarsVM>();
            if (res.Contains("#Y;"))
            {
                bm.DT.Dtime = paramP.TimePars(res);
            }
            else
            {
                App.logger.Warn($"DateTime res={res}");
            }
            dialog.Title = "Чтение настроек : 5/5";
        }

        /// <summary>
        /// AC is checked before R1, so AC wins if both flags are set. OnJobConnect never sets both.
        /// </summary>
        string GetModel()
        {
            string txt = "БАРС-02-Р";
            if (AC)
                txt = txt + "-1-П";
            else
            if (R1)
                txt = txt + "-3-П(R1)";
            else
                txt = txt + "-3-П(mini)";

            return txt;
        }
        /// <summary>
        /// Final read step. The four stored blocks go into paramP together before pars runs, with
        /// mode 1 for AC and 0 otherwise. An empty reply stops before parsing, and this handler
        /// does not check for a "#Y" prefix. The up and down schedules are joined in that order
        /// into one list for scheduleModel. A failure while filling the models is logged and thrown
        /// again with the cause inside. The dialog stays open for the ping that follows.
        /// </summary>
        private void OnJobCA1(object arg1, string arg)
        {
            App.logger.Info($"Read CA1 End");



            if (string.IsNullOrEmpty(arg))
            {
                CloseDialog(dialog, false);
                App.logger.Debug($"Read CA1 Break empty");
                ontimerStop();
                throw new InvalidOperationException("Read CA1 Break empty");
            }
            CA1Settings = arg;
            paramP.MainSettings = MainSettings;
            paramP.RsumSettings = RsumSettings;
            paramP.SPDSettings = SPDSettings;
            paramP.CA1Settings = CA1Settings;
            if (AC)
                paramP.pars(1);
            else
                paramP.pars(0);
            App.logger.Debug(arg1);
            var bm = App.container.Resolve<BarsVM>();
            try
            {



                bm.AdminVM.SetValue(paramP.settingValues, GetModel());
                var sheduleU = paramP.parsShedule(paramP.Getparsvalue("CTU"));
                var sheduleD = paramP.parsShedule(paramP.Getparsvalue("CTD"));
                List<int> res = new List<int>();
                res.AddRange(sheduleU);
                res.AddRange(sheduleD);
                bm.scheduleModel.SetValue(res);
                bm.timsModel.SetPars(paramP.settingValues);
                bm.Smsm.SetPars(paramP.settingValues);
                bm.DI.SetPars1(paramP.inputValues);
                if (AC)
                    bm.DI2.SetPars2(paramP.inputValues);
                bm.CH1.SetPars(paramP.settingValues);
                bm.CH2.SetPars2(paramP.settingValues);
                bm.APN.SetPars(paramP.settingValues);
                bm.CSD.SetPars(paramP.csdValues);
                // time holds the clock answer that OnReadTime_2 stored in this read.
                bm.DT.Dtime = paramP.TimePars(time);
                if (R1)
                    bm.PM.SetPars(paramP.settingValues);
                dialog.Title = "Уровень связи";
                Header = "Bars02_" + paramP.Getparsvalue("BSN");

            }
            catch (Exception ex)
            {
                App.logger.Error(ex, "Read CA1 Break");
                throw new InvalidOperationException("Read CA1 Break", ex);
            }


            App.mainQueue.StopTimer();

            Device.BeginInvokeOnMainThread(() =>
            {
            });
        }



        /// <summary>
        /// First ping after a read. It closes the read dialog, then updates the state
        /// synchronously. A failure is thrown again instead of being swallowed. A good reply sets
        /// needsteps and starts the timer, which begins periodic polling through OnJobPing.
        /// </summary>
        private void OnJobPing_2(object arg1, string res)
        {
            CloseDialog(dialog, false);
            App.logger.Trace("CloseDialog");
            var bm = App.container.Resolve<BarsVM>();
            App.mainQueue.StopTimer();
            App.logger.Trace($"Ping2 ");
            if (paramP != null)
            {
                var dout = paramP.Getparsvalue("BSN");
                if (!string.IsNullOrEmpty(dout))
                {

                    Header = "Bars02_" + dout;
                }
            }
            else
            {
                App.logger.Warn($"Ping2 NO PARAMS");
                throw new InvalidOperationException("Ping2 NO PARAMS");
            }

            try
            {
                if (res.Contains("#Y;"))
                {
                    isConnect = true;
                    int ss = 0;
                    bool serv1 = false;
                    bool serv2 = false;

                    paramP.Pingpars(res, out ss, out serv1, out serv2);
                    var ires = (int)(ss * coef);
                    SignalStrength = ires;
                    bm.DT.SignalStrength = SignalStrength;
                    App.logger.Trace($"Уровень Сигнала {ires}\r\nканал 1 {serv1}\r\nканал 2 {serv2}");
                    lSection.Where(it => it.id == 2).FirstOrDefault().HasEarth = serv1;
                    lSection.Where(it => it.id == 3).FirstOrDefault().HasEarth = serv2;
                }
                else
                {
                    isConnect = false;
                    bm.DT.SignalStrength = 0;
                    SignalStrength = 0;
                    App.mainQueue.needsteps = false;
                    App.logger.Error($"Ping_2" + res);
                    throw new InvalidOperationException("Ping_2");
                }
                App.logger.Debug($"needsteps  " + App.mainQueue.needsteps);
            }
            catch
            {
                SignalStrength = 0;
                isConnect = false;
                bm.DT.SignalStrength = 0;
                App.mainQueue.needsteps = false;
                App.logger.Error($"Ping2 " + res);
                throw new InvalidOperationException("Ping_2");
            }
            App.mainQueue.needsteps = true;
            App.mainQueue.startTimer();
        }

        /// <summary>
        /// Worked bands: 25 is below 8 * coef ≈ 25.8, so it gives 0; 32 gives 1; 49 is at least 15
        /// * coef ≈ 48.4, so it gives 2.
        /// </summary>
        public int TypeofSignal
        {
            get
            {
                if (_SignalStrength < (8 * coef))
                    return 0;
                if ((_SignalStrength >= (8 * coef)) && (_SignalStrength < (15 * coef)))
                    return 1;
                if (_SignalStrength >= (15 * coef))
                    return 2;
                return -1;
            }
        }
        bool _Pingactiv;
        public bool Pingactiv
        {
            set
            {
                _Pingactiv = value;
                OnPropertyChanged(() => Pingactiv);
            }
            get => _Pingactiv;
        }
        int _typeofSignal;
        int _SignalStrength;
        /// <summary>
        /// The setter also raises TypeofSignal, because that band is computed from this value and
        /// has no setter of its own.
        /// </summary>
        public int SignalStrength
        {
            set
            {
                _SignalStrength = value;
                App.logger.Trace("_SignalStrength=" + _SignalStrength);
                OnPropertyChanged(() => SignalStrength);
                OnPropertyChanged(() => TypeofSignal);
            }
            get => _SignalStrength;
        }

        /// <summary>
        /// A break hides the dialog and marks the link down. It does not clear needsteps.
        /// </summary>
        private void OnConnetionBreak(object obj)
        {
            CloseDialog(dialog, false);
            isConnect = false;
        }
        void CloseDialog1(IProgressDialog dialog, bool flag)
        {
            dialog.Hide();
        }
        /// <summary>
        /// Besides hiding the dialog, this clears IsDialogPresent and sets DialogPresent, so ping
        /// replies are handled again after a write ends or fails.
        /// </summary>
        void CloseDialog(IProgressDialog dialog, bool flag)
        {
            dialog.Hide();
            Task.Delay(200);
            IsDialogPresent = false;
            DialogPresent = true;
        }
        /// <summary>
        /// Shows a three-second toast on the primary background at 80 percent opacity, with an
        /// error or success icon.
        /// </summary>
        static void Toast(string mess, bool error)
        {
            var toastconfig = new ToastConfig(mess);
            toastconfig.SetDuration(3000);
            toastconfig.SetBackgroundColor(ColorsTemplate.GetPrimaryBackgroundColor().WithAlpha(0.8));
            if (error)
                toastconfig.Icon = "error4.png";
            else
                toastconfig.Icon = "ok.png";
            UserDialogs.Instance.Toast(toastconfig);
        }


        /// <summary>
        /// Builds the main settings block as "key=value" lines ending in CRLF, with keys looked up
        /// by index in paramP.parsmap. Flags become "1"/"0", except nCGG, which is inverted: true
        /// writes "0". Schedule begin and end are hour and minute joined by a tab, and the PM line
        /// appears only for R1. If any value is missing, the exception is logged and null is
        /// returned.
        /// </summary>
        public string CreateBlock1()
        {
            App.logger.Debug($"Start CreateBlock1");
            var bm = App.container.Resolve<BarsVM>();

            try
            {
                string str1;
                str1 = $"{paramP.parsmap[3]}={bm.AdminVM.ID.Value}\r\n";
                str1 += $"{paramP.parsmap[10]}={bm.APN.CGA.Value}\r\n";
                str1 += $"{paramP.parsmap[11]}={bm.APN.CGP.Value}\r\n";
                str1 += $"{paramP.parsmap[4]}={bm.CH1.IP1.Value}\r\n";
                str1 += $"{paramP.parsmap[5]}={bm.CH1.IP2.Value}\r\n";
                str1 += $"{paramP.parsmap[6]}={bm.CH2.IP1.Value}\r\n";
                str1 += $"{paramP.parsmap[7]}={bm.CH2.IP2.Value}\r\n";
                str1 += $"{paramP.parsmap[8]}={bm.CH1.Port.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[9]}={bm.CH2.Port.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[27]}={(bm.CH1.BCH.Value ? "1" : "0")}\r\n";
                str1 += $"{paramP.parsmap[28]}={(bm.CH2.BCH.Value ? "1" : "0")}\r\n";
                str1 += $"{paramP.parsmap[14]}={bm.CH1.Phone.Value}\r\n";
                str1 += $"{paramP.parsmap[15]}={bm.CH2.Phone.Value}\r\n";
                str1 += $"{paramP.parsmap[22]}={bm.CH1.CTC.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[23]}={bm.CH2.CTC.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[19]}={bm.timsModel.CTW.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[17]}={bm.timsModel.CTT.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[20]}={bm.scheduleModel.BeginHH.Value.ToString()}\t{bm.scheduleModel.BeginMM.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[21]}={bm.scheduleModel.EndnHH.Value.ToString()}\t{bm.scheduleModel.EndMM.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[12]}={(bm.CSD.nCGG.Value ? "0" : "1")}\r\n";
                str1 += $"{paramP.parsmap[13]}={(bm.Smsm.CBR.Value ? "1" : "0")}\r\n";
                str1 += $"{paramP.parsmap[29]}={bm.Smsm.BTO.Value.ToString()}\r\n";
                str1 += $"{paramP.parsmap[18]}={bm.Smsm.CTM.Value.ToString()}\r\n";
                if (R1)
                    str1 += $"{paramP.parsmap[30]}={(bm.PM.BPP.Value ? "1" : "0")}\r\n";

                App.logger.Debug($"CreateBlock1");
                App.logger.Debug(str1);
                return str1;
            }
            catch (Exception ex)
            {
                App.logger.Debug(ex);
            }

            App.logger.Debug($"CreateBlock1");
            return null;
        }
        /// <summary>
        /// Builds the digital input lines. Without AC the second input is sent as the fixed line
        /// "CI1=0\t0\t\r\n".
        /// </summary>
        public string CreateBlock4()
        {
            var bm = App.container.Resolve<BarsVM>();
            string res = "";


            res += "CI0=" + bm.DI.CI.Value.ToString() + "\t" + (bm.DI.openclose.Value ? "1" : "0") + "\t" + bm.DI.smst.Value + "\r\n";
            if (AC)
                res += "CI1=" + bm.DI2.CI.Value.ToString() + "\t" + (bm.DI2.openclose.Value ? "1" : "0") + "\t" + bm.DI2.smst.Value + "\r\n";
            else
                res += "CI1=0\t0\t\r\n";
            return res;
        }

        /// <summary>
        /// Packs the serial settings into one byte sent as decimal text: a baud code from 0 to 7,
        /// +64 when Bitn is 1, and +(Parity+1)*16 when Parity is not 0. For example, 9600 (code 3)
        /// with Bitn 1 and Parity 1 gives 3+64+32 = 99. A rate outside the list gets code 7.
        /// </summary>
        public string CreateBlock2()
        {
            var bm = App.container.Resolve<BarsVM>();
            string res = "";
            byte cod = 0;
            switch (bm.CSD.Baudrate.Value)
            {
                case 1200:
                    cod = 0;
                    break;
                case 2400:
                    cod = 1;
                    break;
                case 4800:
                    cod = 2;
                    break;
                case 9600:
                    cod = 3;
                    break;
                case 19200:
                    cod = 4;
                    break;
                case 38400:
                    cod = 5;
                    break;
                case 57600:
                    cod = 6;
                    break;
                case 115200:
                    cod = 7;
                    break;
                default:
                    cod = 7;
                    break;
            }
            if (bm.CSD.Bitn.Value == 1)
                cod += 64;
            if (bm.CSD.Parity.Value != 0)
                cod += (byte)((bm.CSD.Parity.Value + 1) * 16);
            res += cod.ToString();
            return res;
        }
        /// <summary>
        /// Any RS value other than 0 is sent as "1".
        /// </summary>
        public string CreateBlock3()
        {
            if (App.container.Resolve<BarsVM>().CSD.RS.Value == 0)
                return "0";
            else
                return "1";
        }

        List<Section> _lSection;
        public List<Section> lSection
        {
            get { return _lSection; }
            set
            {
                _lSection = value;
                OnPropertyChanged(() => lSection);
            }
        }


        /// <summary>
        /// Replaces the section list and the parser, so it resets all flags and parsed values. Ids
        /// 0–7, 9 and 10 are always present. 11 is added only for AC and 8 only for R1, in that
        /// order before 9. The DI title change is wrapped in try, so it does not stop the rebuild
        /// if BarsVM cannot be resolved.
        /// </summary>
        void Create()
        {
            lSection = new List<Section>();
            paramP = new ParamParaser();

            lSection.Add(new Section { id = 0, name = Properties.Resources.TITLE1, HasChanged = false, HasError = false, HasEarth = false });
            lSection.Add(new Section { id = 1, name = Properties.Resources.TITLE2, HasChanged = false, HasError = false, HasEarth = false });
            lSection.Add(new Section { id = 2, name = Properties.Resources.TITLE3, HasChanged = false, HasError = false, HasEarth = false });
            lSection.Add(new Section { id = 3, name = Properties.Resources.TITLE4, HasChanged = false, HasError = false, HasEarth = false });

            lSection.Add(new Section { id = 4, name = Properties.Resources.TITLE5, HasChanged = false, HasError = false, HasEarth = false });
            lSection.Add(new Section { id = 5, name = Properties.Resources.TITLE6, HasChanged = false, HasError = false, HasEarth = false });
            lSection.Add(new Section { id = 6, name = Properties.Resources.TITLE7, HasChanged = false, HasError = false, HasEarth = false });

            if (AC)
            {
                lSection.Add(new Section { id = 7, name = Properties.Resources.TITLE8_1, HasChanged = false, HasError = false, HasEarth = false });
                try { App.container.Resolve<BarsVM>().DI.Title = Properties.Resources.TITLE8_1; } catch { }
            }
            else
            {
                lSection.Add(new Section { id = 7, name = Properties.Resources.TITLE8, HasChanged = false, HasError = false, HasEarth = false });
                try { App.container.Resolve<BarsVM>().DI.Title = Properties.Resources.TITLE8; } catch { }
            }
            if (AC) lSection.Add(new Section { id = 11, name = Properties.Resources.TITLE12, HasChanged = false, HasError = false, HasEarth = false });
            if (R1) lSection.Add(new Section { id = 8, name = Properties.Resources.TITLE9, HasChanged = false, HasError = false, HasEarth = false });
            lSection.Add(new Section { id = 9, name = Properties.Resources.TITLE10, HasChanged = false, HasError = false, HasEarth = false });
            lSection.Add(new Section { id = 10, name = Properties.Resources.TITLE11, HasChanged = false, HasError = false, HasEarth = false });
            Header = "Bars02_";
        }
    }
}
