/*
 * View model for the browse page; it only sets the page title.
 */
using Xamarin.Forms;

namespace LorvaVik.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public Command LoadItemsCommand { get; set; }

        public ItemsViewModel()
        {
            Title = "Browse";
        }
    }
}
