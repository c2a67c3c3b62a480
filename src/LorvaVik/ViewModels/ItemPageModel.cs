/*
 * Exposes two commands that broadcast a MessagingCenter message named after the USB or Bluetooth
 * entry of EventPoolAllowedEvents, with a uint payload of 0. Any subscriber to that name does the
 * actual work.
 */
using App2.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorvaVik.ViewModels
{
    public class ItemPageModel : BaseModel
    {
        public ICommand PressUSBCommand
        {
            // Each command is created on first read and cached, so bindings always get the same
            // instance.
            get { return _PressUSBCommand ?? (_PressUSBCommand = new Command(USBCommad)); }
        }
        public ICommand PressBLTCommand
        {
            get { return _PressBLTCommand ?? (_PressBLTCommand = new Command(BLTCommad)); }
        }
        private ICommand _PressUSBCommand;
        private ICommand _PressBLTCommand;

        private async void USBCommad(object item)
        {
            MessagingCenter.Send<object, uint>(this, EventPoolEnum.EventPoolAllowedEvents.USBCommand.ToString(), 0);
        }
        private async void BLTCommad(object item)
        {
            MessagingCenter.Send<object, uint>(this, EventPoolEnum.EventPoolAllowedEvents.BlueToothCommand.ToString(), 0);
        }
    }
}
