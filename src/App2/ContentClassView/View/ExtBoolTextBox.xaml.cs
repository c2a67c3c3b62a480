/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtBoolTextBox : ContentView
    {
        public ExtBoolTextBox ()
        {
            // Builds the XAML-defined content into this view.
            InitializeComponent ();
        }
    }
}
