/*
 * Fills Items with the USB devices reported by the platform IUSBFinder taken from
 * DependencyService. The list is read and converted through BConverter only when Getmanager()
 * returns non-null; otherwise Items stays null.
 */
using System.Collections.Generic;
using App2.ViewModels;
using LorvaVik.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Termostat.Common;

namespace LorvaVik.ViewModels
{
    public class USBFinderModel : BaseModel
    {
        /// <summary>
        /// Сохраняем результат опроса USB устройства
        /// </summary>
        
        public USBFinderModel()
        {
            IUSBFinder finder = DependencyService.Get<IUSBFinder>();
            if (finder.Getmanager()!=null)
            {
                List<UsbDev> devices = finder.GetUSBBARSList();
               
                
                Items = BConverter.hToObservableCollection(devices);
            }
            
        }


        
        ObservableCollection<UsbDev> _Items;

        #region INotifyPropertyChanged implementation

        


        /// <summary>
        /// The setter raises a change notification so that bound views refresh when a new
        /// collection is assigned.
        /// </summary>
        public ObservableCollection<UsbDev> Items
        {
            get { return _Items; }
            set { _Items = value; OnPropertyChanged(() => Items); }
        }

        #endregion
    }



    /// <summary>
    /// Кэшировать видимость параметров секций
    /// </summary>
    public class visiblParam
    {
       /// <summary>
       /// Holds per-section visibility, error and change state as private fields with no accessors.
       /// </summary>
       bool isitvisible;
       bool HasError;
       bool HasChanged;
    }
    public class VisibleMatrix
    {
        List<visiblParam> vparam;
    }

}
