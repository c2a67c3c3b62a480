/*
 * A Xamarin.Forms page whose layout and controls come from its XAML markup.
 */
using Xamarin.Forms;

namespace LorvaVik.Views
{
	[System.ComponentModel.DesignTimeVisible(false)]
	public partial class AboutPage : ContentPage
	{
		public AboutPage()
		{
			// Builds the XAML-declared controls; without it the page stays empty.
			InitializeComponent();
		}
	}
}
