/*
 * Displays the timer model held by the BarsVM from the app's container by binding the page to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorvaVik.ViewModels;
using Autofac;

namespace LorvaVik.Views.Sections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimersPage : ContentPage
    {
        TimsModel _model;
        public TimsModel model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                // Reassigning the model also rebinds the page's XAML to it.
                BindingContext = _model;
            }
        }
        public TimersPage()
        {
            InitializeComponent();
            var mainModel = App.container.Resolve<BarsVM>();
            // Goes through the property so BindingContext is set too.
            model = mainModel.timsModel;
        }
    }
}
