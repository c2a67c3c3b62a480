/*
 * Code-behind for a compiled-XAML ContentView; all of its content comes from the paired markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtBoolTextBoxBold : ContentView
    {
        public ExtBoolTextBoxBold()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
