/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtStrLabelbox : ContentView
    {
        public ExtStrLabelbox()
        {
            // Builds the XAML-declared content; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
