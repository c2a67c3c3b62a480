/*
 * Code-behind page that binds itself to the DT view model of a BarsVM resolved from the app's
 * Autofac container.
 */
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateTime_Page : ContentPage
    {
        private DateTime_VM _model;
        public DateTime_VM model
        {
            get => _model;
            set
            {
                _model = value;
                // Setting model also replaces BindingContext, so XAML bindings follow the latest
                // view model.
                BindingContext = _model;
            }
        }
        public DateTime_Page()
        {
            InitializeComponent();
            model = App.container.Resolve<BarsVM>().DT;
        }
    }
}
