using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class View_shem_sh : ContentView
    {
        public View_shem_sh()
        {
            // Builds the view's child elements from its paired XAML, which is compiled at build
            // time.
            InitializeComponent();

        }
    }
}
