/*
 * Builds a tabbed page from XAML and copies each tab's title into its ClassId.
 */
using System.ComponentModel;
using Autofac;
using LorvaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorvaVik;
using Acr.UserDialogs;

namespace LorvaVik.Views
{
    [DesignTimeVisible(false)]
    public partial class MainPage : TabbedPage
    {

        public MainPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the tabs this loop reads.
            foreach (var item in Children)
            {
                //Название таба для связи с ViewModel
                item.ClassId = item.Title;
            }

        }
    }
}
