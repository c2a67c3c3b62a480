/*
 * Code-behind for a page that binds its XAML to the schedule model taken from the container's
 * BarsVM.
 */
using LorvaVik.ViewModels;
using Autofac;
using System.IO.Ports;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : Xamarin.Forms.ContentPage
    {
        ScheduleModel _model;
        public ScheduleModel model
        {
            get => _model;
            set
            {
                _model = value;
                // Assigning through this setter also rebinds the page, so bindings follow
                // whichever model was set last.
                BindingContext = _model;
            }
        }
        public SchedulePage()
        {
            InitializeComponent();
            // Autofac's Resolve throws if BarsVM is not registered in the container.
            model = App.container.Resolve<BarsVM>().scheduleModel;
        }
    }
}
