/*
 * Code-behind for a Xamarin.Forms ContentView whose XAML layout is compiled at build time.
 */
using App2.Common.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtIDBARStextBox : ContentView
    {
        public ExtIDBARStextBox()
        {
            // Loads the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
