/*
 * A compiled XAML page whose constructor takes the AdminVM held by the BarsVM resolved from the
 * app's Autofac container and makes it the page's binding source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using LorvaVik.ViewModels;
using InTheHand.Net.Bluetooth;
using Acr.UserDialogs;
using NLog;
using Xamarin.Essentials;
using App2.ContentClassView.View;
using System.Net.Sockets;



namespace LorvaVik.Views.Sections
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdentPage : ContentPage
    {
        adminVM _model;
        public adminVM Model
        {
            // Setting the model also replaces BindingContext, so the XAML bindings follow
            // whichever view model was assigned last.
            set
            {
                _model = value;
                BindingContext = _model;
            }
            get
            {
                return _model;
            }
        }
        public IdentPage()
        {
            InitializeComponent();
            Model = App.container.Resolve<BarsVM>().AdminVM;
        }
    }
        
}
