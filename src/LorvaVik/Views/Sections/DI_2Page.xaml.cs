/*
 * Page whose bindings follow its model property, which the constructor fills with the DI2 member
 * of a BarsVM resolved from the app's Autofac container.
 */
using App2.ContentClassView.View;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DI_2Page : ContentPage
    {
        private ViewModels.DIVMModel _model;
        public ViewModels.DIVMModel model 
        { 
            get => _model; set 
            { 
                _model = value;
                // Every assignment to model also resets the binding context, so replacing the
                // model later moves all of the page's XAML bindings to the new object.
                BindingContext = _model;
            }
        }
        public DI_2Page()
        {
            InitializeComponent();
            model = App.container.Resolve<ViewModels.BarsVM>().DI2; ;
        }
    }
}
