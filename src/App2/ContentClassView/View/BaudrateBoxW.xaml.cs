/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaudrateBoxW : ContentView
    {
        public BaudrateBoxW()
        {
			// Loads the XAML-defined controls, so named elements exist only after this call.
			InitializeComponent();
        }

	}
}
