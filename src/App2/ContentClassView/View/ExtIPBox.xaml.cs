/*
 * Code-behind for a reusable content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtIPBox : ContentView
    {
        public ExtIPBox()
        {
            // Builds the child views declared in the XAML before the view is used.
            InitializeComponent();
        }
    }
}
