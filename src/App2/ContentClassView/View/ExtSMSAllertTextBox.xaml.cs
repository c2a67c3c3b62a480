/*
 * Code-behind for a Xamarin.Forms content view whose constructor only loads its XAML-defined
 * layout.
 */
using App2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtSMSAllertTextBox : ContentView
    {
        public ExtSMSAllertTextBox ()
        {
            // Builds the controls declared in the XAML; without this call the view stays empty.
            InitializeComponent ();
        }
    }
}
