/*
 * Code-behind for a reusable content view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using App2;

namespace App2.ContentClassView.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExtCGATextBox : ContentView
	{
		public ExtCGATextBox()
		{
			// Builds the XAML-declared children; named elements are unset until this runs.
			InitializeComponent();
		}
	}
}
