/*
 * Bindable model of one named section with an id and three status flags, each setter raising a
 * property notification; APN_VM writes HasChanged and HasError on the section whose id is 1.
 */
using App2.ViewModels;

namespace LorvaVik.ViewModels
{
    public class Section : BaseModel
    {

        private int _id;
        private string _name;
        protected bool _HasEarth; 
        protected bool _HasError;
        protected bool _HasChanged;

        /// <summary>
        /// APN_VM locates its section by this value, so it should be unique within the list.
        /// </summary>
        public int id
        {
            get => _id;
            set
            {

                _id = value;
                OnPropertyChanged(() => id);
            }
        }
        public string name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(() => name);
            }
        }

        /// <summary>
        /// Stored and notified only; nothing here sets it.
        /// </summary>
        public bool HasEarth
        {
            set { _HasEarth = value; OnPropertyChanged(() => HasEarth); }
            get { return _HasEarth; }
        }

        public bool HasError
        {
            set { _HasError = value; OnPropertyChanged(() => HasError); }
            get { return _HasError; }
        }

        public bool HasChanged
        {
            set { _HasChanged = value; OnPropertyChanged(() => HasChanged); }
            get { return _HasChanged; }
        }

    }
}
