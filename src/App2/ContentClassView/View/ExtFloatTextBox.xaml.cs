/*
 * A Xamarin.Forms ContentView whose content comes from compiled XAML loaded in its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtFloatTextBox : ContentView
    {
        public ExtFloatTextBox()
        {
            // Loads the XAML-declared content, so any later constructor code can use it.
            InitializeComponent();
        }


    }
}
