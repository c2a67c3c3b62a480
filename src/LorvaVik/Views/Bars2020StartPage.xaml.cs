/*
 * A Xamarin.Forms start page for settings mode. It binds a BarsMainVM, opens a detail page for
 * each tapped section, and handles leaving the mode. Both the back button and a tap ask for
 * confirmation through the IMessageBoxService resolved from App.container. On "Да" the page
 * broadcasts BarsDisconnect and pops itself. A connection break shows an alert, then sends
 * BarsDisconnect too, so both exits reach the same cleanup handler. Only the constructor that
 * takes an argument subscribes to these messages.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorvaVik.ViewModels;
using Autofac;
using App2;
using LorvaVik.Views.Sections;
using LorvaVik.Views;

namespace LorvaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Bars2020StartPage : ContentPage
    {


        /// <summary>
        /// Заглушка для того чтобы была возможность привязки
        /// </summary>
        public BarsMainVM model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                // Setting BindingContext here keeps the XAML bindings pointed at whichever model
                // was assigned last.
                this.BindingContext = _model;
            }
        }
        /// <summary>
        /// модель
        /// </summary>
        private BarsMainVM _model;

        /// <summary>
        /// Выбранный пункт
        /// </summary>
        private Section Selec = null;

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(p);
            // Returning true cancels the default back navigation, so the page is popped only after
            // the user confirms in p.
            return true;
        }

        /// <summary>
        /// Вход в режим отключения от настроек
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e) => await Device.InvokeOnMainThreadAsync(p);

        private async void p()
        {
            IMessageBoxService mb = App.container.Resolve<IMessageBoxService>();
            bool? ans = await mb.ShowAlert("", "Выйти из режима работы с настройками?", "Да", "Нет");
            // ans is nullable, and only an explicit true leaves the mode; false or null keeps the
            // page open.
            if (ans == true)
            {
                // The message is sent before the pop, so this page's own subscribed handler resets
                // the state while the page is still on the stack.
                MessagingCenter.Send((object)this, EventPoolEnum.EventPoolAllowedEvents.BarsDisconnect.ToString());
                await this.Navigation.PopAsync();
            }
        }


        public Bars2020StartPage()
        {
            InitializeComponent();
            model = new BarsMainVM();
        }
        public Bars2020StartPage(object arg)
        {
            InitializeComponent();


            MessagingCenter.Subscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnetionBreak.ToString(), OnConnetionBreak);
            MessagingCenter.Subscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.BarsDisconnect.ToString(), OnDisconnect);

            BarsMainVM sv = App.container.Resolve<BarsMainVM>();
            // The container's instance is restarted with arg before it becomes the binding
            // context.
            sv.Restart(arg);
            model = sv;
        }

        /// <summary>
        /// Потеря связи
        /// </summary>
        private void OnDisconnect(object obj)
        {
            model.SignalStrength = 0;
            model.isConnect = false;
            // The signal is also zeroed on the BarsVM resolved from the container, and a
            // container-resolved BarsMainVM is cleared, in addition to resetting the bound model's
            // fields.
            BarsVM vm = App.container.Resolve<BarsVM>();
            vm.DT.SignalStrength = 0; ///График обрушить
            var bm = App.container.Resolve<BarsMainVM>();
            bm.Clear();
            App.mainQueue.OnDisconnect(null);
            // Unsubscribing both messages stops later broadcasts from running this cleanup again
            // for this page.
            MessagingCenter.Unsubscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnetionBreak.ToString());
            MessagingCenter.Unsubscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.BarsDisconnect.ToString());
            Selec = null;
        }

        /// <summary>
        /// Ошибка
        /// </summary>
        private void OnConnetionBreak (object obj) => Device.BeginInvokeOnMainThread(onbreakconnect);
        private async void onbreakconnect ()
        {
            IMessageBoxService mb = App.container.Resolve<IMessageBoxService>();
            // The alert is awaited, so the disconnect and the pop happen only after the user
            // dismisses it.
            await mb.ShowAlert("", "Подключение не выполнено или в процессе возникли ошибки.", "Принять", (Action)null);
            MessagingCenter.Send((object)this, EventPoolEnum.EventPoolAllowedEvents.BarsDisconnect.ToString());
            await this.Navigation.PopAsync();
        }

        
        /// <summary>
        /// Выбор пункта в главном списке
        /// </summary>
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap on the section already held in Selec is ignored, which keeps a second tap
            // during navigation from pushing a duplicate page.
            if (Selec != (e.Item as Section))
            {
                Selec = e.Item as Section;
                int id = Selec.id;
                switch (id)
                {
                    case 0: await Navigation.PushAsync(new IdentPage()); break;
                    case 1: await Navigation.PushAsync(new APN_Page()); break;
                    case 2: await Navigation.PushAsync(new Channel1Page()); break;
                    case 3: await Navigation.PushAsync(new Channel2Page()); break;
                    case 4: await Navigation.PushAsync(new TimersPage()); break;
                    case 5: await Navigation.PushAsync(new SchedulePage()); break;
                    case 6: await Navigation.PushAsync(new SMS_ManagementPage()); break;
                    case 7: await Navigation.PushAsync(new DIPage()); break;
                    case 8: await Navigation.PushAsync(new PriorityPage()); break;
                    case 9: await Navigation.PushAsync(new CSD_Page()); break;
                    case 10: await Navigation.PushAsync(new DateTime_Page()); break;
                    case 11: await Navigation.PushAsync(new DI_2Page()); break;
                    // Ids outside 0–11 push nothing, but Selec is still cleared below.
                    default:break;
                }
                // The 100 ms wait blocks the calling thread before Selec is cleared, so the same
                // section can be opened again afterwards.
                Task.Delay(100).Wait();
                Selec = null;
            }
        }

        private void ConnectButton_Clicked(object sender, EventArgs e)
        {
            // The button toggles the connection: when connected it tells App.mainQueue to
            // disconnect and zeroes the signal on both view models, otherwise it starts Connect_2.
            if (model.isConnect)
            {
                App.mainQueue.OnDisconnect();
                model.SignalStrength = 0;
                model.isConnect = false;
                BarsVM vm = App.container.Resolve<BarsVM>();
                vm.DT.SignalStrength = 0;
            }
            else
            {
                model.Connect_2();
            }

        }
    }
}
