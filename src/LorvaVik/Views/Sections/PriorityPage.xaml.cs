/*
 * Code-behind for a XAML page whose bindings read from the PM model of a BarsVM resolved from
 * App.container.
 */
using Autofac;
using LorvaVik.ViewModels;
using LorvaVik.ViewModels.Sections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views.Sections
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PriorityPage : ContentPage
    {
        PriorityModel _model;
        /// <summary>
        /// Setting this also sets BindingContext, so assigning a new model rebinds the page.
        /// </summary>
        public PriorityModel model { get { return _model; }
            set { _model = value; BindingContext=_model; }
        }

        public PriorityPage()
		{
            InitializeComponent ();

            model = App.container.Resolve<BarsVM>().PM;
            
		}
    }
}
