/*
 * Code-behind for a ContentView whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExtBoolVerticalBox : ContentView
	{
		public ExtBoolVerticalBox ()
		{
			// Builds the child controls from the XAML; without it the view stays empty.
			InitializeComponent ();
		}
	}
}
