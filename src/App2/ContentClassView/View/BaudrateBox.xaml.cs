/*
 * Code-behind for a compiled-XAML Xamarin.Forms view whose layout is defined in markup.
 */
using App2.Common.Helpers;
using Xamarin.Forms.Xaml;

namespace App2.ContentClassView.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaudrateBox : Xamarin.Forms.ContentView
    {
        public BaudrateBox()
        {
            // Builds the XAML-declared child elements, which do not exist before this call.
            InitializeComponent();
        }
    }
}
