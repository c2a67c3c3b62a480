/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminPage : ContentPage
    {
        public AdminPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
