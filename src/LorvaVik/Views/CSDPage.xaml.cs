/*
 * Code-behind for a XAML page that only loads its compiled markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CSDPage : ContentPage
	{
		public CSDPage ()
		{
			InitializeComponent ();
		}
	}
}
