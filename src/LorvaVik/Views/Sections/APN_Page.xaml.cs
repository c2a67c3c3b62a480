/*
 * Shows the APN view model held by the BarsVM resolved from the app's Autofac container, making it
 * the page's binding context.
 */
using LorvaVik.ViewModels;


using Autofac;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class APN_Page : ContentPage
    {
        APN_VM _model;
        public APN_VM model
        {
            get => _model;
            set
            {
                _model = value;
                // Every assignment to model also resets BindingContext, so XAML bindings follow
                // whichever view model is set later.
                BindingContext = _model;
            }
        }
        public APN_Page()
        {
            InitializeComponent();
            APN_VM APN = App.container.Resolve<BarsVM>().APN;
            model = APN;
        }
    }
}
