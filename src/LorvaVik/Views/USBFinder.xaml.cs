/*
 * Xamarin.Forms page that creates a USBFinderModel when constructed and assigns it through the
 * Model property, which also makes it the page's binding context for the XAML bindings.
 */
using LorvaVik.ViewModels;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class USBFinder : ContentPage
	{
        USBFinderModel _model;
        public USBFinderModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                // Setting BindingContext in the setter means any model assigned later replaces the
                // one created in the constructor as the binding source.
                BindingContext = _model;
            }
        }

        public USBFinder()
		{
			InitializeComponent();
            Model = new USBFinderModel();
        }
    }
}
