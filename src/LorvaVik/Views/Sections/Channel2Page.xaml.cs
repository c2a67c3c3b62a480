/*
 * Xamarin.Forms page whose XAML binds to the CH2 view model, taken from a BarsVM resolved out of
 * the app's Autofac container when the page is built.
 */
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Channel2Page : ContentPage
    {
        ChannalVM _model;

        public ChannalVM model {
            get { return _model; }
            set
            {
                _model = value;

                // Assigning model also resets BindingContext, so XAML bindings follow the latest
                // value.
                BindingContext = _model;
            }
        }

        public Channel2Page()
        {
            InitializeComponent();

            model = App.container.Resolve<BarsVM>().CH2;
        }
    }
}
