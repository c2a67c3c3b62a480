/*
 * Adds a busy flag and a page title to BaseModel: IsBusy goes through SetProperty, while Title is
 * stored and always raises a change notice, even when the value is the same.
 */
using App2.ViewModels;

namespace LorvaVik.ViewModels
{
    public class BaseViewModel : BaseModel
    {
        bool isBusy = false;

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }
        string title = string.Empty;

        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(() => Title);
            }
        }



    }
}
