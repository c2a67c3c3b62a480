/*
 * Code-behind for a page whose content comes entirely from its XAML, compiled at build time; the
 * constructor only loads that markup.
 */
using LorvaVik.Common;
using LorvaVik.Common.Converters;
using LorvaVik.ViewModels;
using NLog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogPage : ContentPage
    {
        public LogPage()
        {
            InitializeComponent();
        }
    }
}
