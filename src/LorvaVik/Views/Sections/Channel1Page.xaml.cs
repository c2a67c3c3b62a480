/*
 * Binds this page to the CH1 view model of the BarsVM resolved from the Autofac container.
 */
using App2.ContentClassView.View;
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Channel1Page : ContentPage
    {
        private ChannalVM _model;
        public ChannalVM model
        {
            get
            {
                return _model;
            }
            set
            {

                _model = value;
                // Each assignment also replaces BindingContext, so the XAML bindings follow the
                // current view model.
                BindingContext = _model;


            }


        }



        public Channel1Page()
        {
            InitializeComponent();
            // Assigning through the property rather than the field is what sets BindingContext.
            model = App.container.Resolve<BarsVM>().CH1;
            


        }

       
    }
}
