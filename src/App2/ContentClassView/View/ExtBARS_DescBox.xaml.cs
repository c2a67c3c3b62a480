/*
 * Code-behind for a reusable Xamarin.Forms view whose layout comes from compiled XAML.
 */
namespace App2.ContentClassView.View
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtBARS_DescBox : ContentView
    {
        public ExtBARS_DescBox()
        {
            // Creates the XAML-declared children before anything uses them.
            InitializeComponent();
        }
    }
}
