/*
 * Drives reading and setting a device clock from a page. The two commands check
 * BarsMainVM.isConnect, stop App.mainQueue's timer, show a loading dialog, and call GetTime or
 * SetTime. Replies come back through MessagingCenter: JobTime, subscribed in the constructor, ends
 * in OnReadTime, which hides the dialog, while JobTime2 is subscribed for each write and leads to
 * showwin. blocked is false while a request is starting and turns true again when the request is
 * refused or a dialog is closed. SignalStrength also maps to a three-level TypeofSignal.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using LorvaVik.Properties;
using LorvaVik.Views;
using Xamarin.Forms;
using App2;
using App2.ViewModels;
using System.Diagnostics;
using Acr.UserDialogs;
using System.Threading;
using EventPoolEnum;
using Xamarin.Essentials;

namespace LorvaVik.ViewModels
{
    public class DateTime_VM : BaseViewModel
    {
        public DateTime_VM()
        {
            Title = Properties.Resources.TITLE11;
            blocked = true;
            Pingactiv = false;

            // Both subscriptions use this as the subscriber. Replies to GetTime arrive as JobTime,
            // and CloseDialog1 hides whatever loading dialog is showing.
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobTime.ToString(), OnReadTime);
            MessagingCenter.Subscribe<object>(this, EventPoolAllowedEvents.CloseDialog1.ToString(), OnCloseDialog1);




        }

        private void OnCloseDialog1(object obj)
        {
            UserDialogs.Instance.HideLoading();
            blocked = true;
            Task.Delay(300);
        }

        string _Dtime;

        public string Dtime
        {
            get => _Dtime;
            set
            {

                // An empty or null value is ignored, so a reply that does not parse leaves the last
                // shown time in place; Clear() empties the field itself.
                if (!String.IsNullOrEmpty(value))
                {
                    _Dtime = value;
                    OnPropertyChanged(() => Dtime);
                }
            }
        }
        /// <summary>
        /// The thresholds are 8*coef ≈ 25.81 and 15*coef ≈ 48.39. For example, 20 gives 0, 30 gives
        /// 1 and 50 gives 2.
        /// </summary>
        float coef = 3.2258065f;
        public int TypeofSignal
        {
            get
            {
                if (_SignalStrength < 8 * coef)
                    return 0;
                if ((_SignalStrength >= 8 * coef) && (_SignalStrength < 15 * coef))
                    return 1;
                if (_SignalStrength >= 15 * coef)
                    return 2;
                return -1;
            }
        }

        internal void Clear()
        {
            // Writes the field directly because the Dtime setter would drop an empty value, then
            // notifies so bindings show blank.
            _Dtime = "";
            OnPropertyChanged(() => Dtime);
        }

        int _SignalStrength;

        public int SignalStrength
        {
            get => _SignalStrength;
            set
            {
                _SignalStrength = value;
                OnPropertyChanged(() => SignalStrength);
                // TypeofSignal is computed from _SignalStrength and has no setter, so its notice
                // has to be raised here.
                OnPropertyChanged(() => TypeofSignal);
            }
        }

        bool _Pingactiv;

        public bool Pingactiv
        {
            get => _Pingactiv;
            set
            {
                _Pingactiv = value;
                OnPropertyChanged(() => Pingactiv);
            }
        }


        ICommand _ReadTimePressCommand;
        /// <summary>
        /// The command is created on first access and cached after that.
        /// </summary>
        public ICommand ReadTimePressCommand => _ReadTimePressCommand ?? (_ReadTimePressCommand = new Command(s => rtComm(s)));

        bool _blocked;
        public bool blocked
        {
            get => _blocked;
            set
            {
                _blocked = value;
                OnPropertyChanged(() => blocked);
            }
        }

        /// <summary>
        /// Waits briefly, then checks the connection. When offline, it alerts and sets blocked back
        /// to true.
        /// </summary>
        async void rtComm(object item)
        {
            blocked = false;
            await Task.Delay(100);

            if (!App.container.Resolve<BarsMainVM>().isConnect)
            {
                await App.container.Resolve<IMessageBoxService>().ShowAlert("", "Подключение отсутствует. Запрос отклонён.", "Принять");
                blocked = true;
                return;
            }

            App.mainQueue.StopTimer();
            UserDialogs.Instance.ShowLoading(READ_3, MaskType.Black);
            await Task.Delay(300);
            App.mainQueue.needsteps = false;
            // Not awaited: rtComm returns after starting GetTime on a pool thread, and the dialog
            // stays up until JobTime or CloseDialog1 hides it.
            Task.Run(() =>
            {

                App.mainQueue.GetTime();
            });

        }


        /// <summary>
        /// Both arguments are ignored, so the reply text is not written to Dtime here.
        /// </summary>
        private void OnReadTime(object arg1, string arg2)
        {
            Thread.Sleep(11);
            App.logger.Debug("ReadTime");
            CloseDialog(dialog, false);
        }

        /// <summary>
        /// Both parameters are ignored. It hides the current loading dialog and sets blocked back
        /// to true.
        /// </summary>
        void CloseDialog(IProgressDialog dialog, bool flag)
        {
            UserDialogs.Instance.HideLoading();
            blocked = true;
            Task.Delay(300);
        }

        static void Toast(string mess, bool error)
        {
            // A three-second toast on black with alpha 204, using error4.png for errors and ok.png
            // otherwise.
            var toastConf = new ToastConfig(mess).SetDuration(3000).SetBackgroundColor(System.Drawing.Color.FromArgb(204, 0, 0, 0));
            if (error)
            {
                toastConf.Icon = "error4.png";
            }
            else
            {
                toastConf.Icon = "ok.png";
            }
            UserDialogs.Instance.Toast(toastConf);
        }




        ICommand _WriteTimePressCommand;
        public ICommand WriteTimePressCommand => _WriteTimePressCommand ?? (_WriteTimePressCommand = new Command(s => wtComm(s)));
        IProgressDialog dialog;
        /// <summary>
        /// Subscribes to JobTime2 for this request before starting SetTime, so the reply cannot
        /// arrive before there is a handler.
        /// </summary>
        async void wtComm(object item)
        {
            blocked = false;
            await Task.Delay(100);

            if (!App.container.Resolve<BarsMainVM>().isConnect)
            {
                await App.container.Resolve<IMessageBoxService>().ShowAlert("", "Подключение отсутствует. Запрос отклонён.", "Принять");
                blocked = true;
                return;
            }

            // needsteps is cleared before the timer stops here, in the opposite order from rtComm.
            App.mainQueue.needsteps = false;
            App.logger.Debug("wtComm Timer Stop");
            App.mainQueue.StopTimer();


            // A sync whose reply never came left its subscription; only one handler is kept.
            MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobTime2.ToString());
            MessagingCenter.Subscribe<object, string>(this, EventPoolAllowedEvents.JobTime2.ToString(), OnReadTime2);

            UserDialogs.Instance.ShowLoading(WRITE_2, MaskType.Black);
            await Task.Delay(300);

            // Called directly on the calling thread, unlike GetTime in rtComm, which runs inside
            // Task.Run.
            App.mainQueue.SetTime();

        }
        /// <summary>
        /// Loading-dialog texts: READ_3 is used by rtComm and showwin, and WRITE_2 by wtComm.
        /// </summary>
        public const string READ_2 = "Чтение настроек ";
        public const string READ_3 = "Чтение текущего времени";
        public const string WRITE_1 = "Запись настроек ";
        public const string WRITE_2 = "Синхронизация времени";
        private void OnReadTime2(object arg1, string arg2)
        {
            // One-shot: removed here, subscribed again by the next wtComm.
            MessagingCenter.Unsubscribe<object, string>(this, EventPoolAllowedEvents.JobTime2.ToString());
            // showwin runs on a pool thread and swaps the sync dialog for the read-time one. A
            // later JobTime or CloseDialog1 hides that dialog.
            Task.Run(() =>
            {
                showwin();
            });
            App.mainQueue.needsteps = false;
        }



        /// <summary>
        /// Hides the current loading dialog first, so only the READ_3 one stays on screen.
        /// </summary>
        async void showwin()
        {
            UserDialogs.Instance.HideLoading();
            UserDialogs.Instance.ShowLoading(READ_3, MaskType.Black);
            await Task.Delay(200);
        }





    }
}
