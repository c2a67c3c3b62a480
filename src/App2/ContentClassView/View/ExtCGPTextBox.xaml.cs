/*
 * Code-behind for a ContentView whose layout comes from compiled XAML and that adds no logic of
 * its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;
using App2.Common.Behaviors;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ExtCGPTextBox : ContentView
    {
        public ExtCGPTextBox()
        {
            // Builds the view from its XAML markup; named elements are null until this call runs.
            InitializeComponent();
        }
    }
}
