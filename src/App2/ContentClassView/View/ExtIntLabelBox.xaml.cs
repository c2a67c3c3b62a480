/*
 * Code-behind for a ContentView with compiled XAML, whose constructor only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtIntLabelBox : ContentView
    {

        public ExtIntLabelBox()
        {
            InitializeComponent();
        }
    }
}
