/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtPhoneTextBox : ContentView
    {
        public ExtPhoneTextBox()
        {
            // Builds the XAML-declared elements; anything touching them must run after this call.
            InitializeComponent();
        }

     
    }
}
