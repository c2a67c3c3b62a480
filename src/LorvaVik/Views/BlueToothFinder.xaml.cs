/*
 * Lists Bluetooth devices through a BluetoothFinderModel bound as the page's binding context, and
 * opens a start page for the device the user taps. The tapped device is held in select while
 * navigation runs, which blocks a repeat tap on it; the field is cleared afterwards.
 */
using LorvaVik.ViewModels.BlueTooth;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorvaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlueToothFinder : ContentPage
    {
        BluetoothFinderModel _model;
        /// <summary>
        /// Setting Model also rebinds the page, so XAML bindings follow any replacement model.
        /// </summary>
        public BluetoothFinderModel Model { get  {  return _model;  }  set {  _model = value; BindingContext = _model; } }

        private BluetoothDeviceInfo select;
        private Stream stream;

        public BlueToothFinder()
        {
            InitializeComponent();

            Model = new BluetoothFinderModel();
        }

        private async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
           
        }
        private async void OnItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            BluetoothDeviceInfo stm = e.Item as BluetoothDeviceInfo;

            // Reference comparison ignores a second tap on the same item while the push is
            // awaited.
            if((object)select != (object)stm)
            {
                this.select = stm;
                await this.Navigation.PushAsync(new Bars2020StartPage(e.Item));
                Task.Delay(50).Wait();
                this.select = null;

            }
            
        }

        protected override void OnDisappearing()
        {
            // Nulling after disposal makes a later disappearance skip the disposed stream.
            if(stream != null)
            {
                stream.Dispose();
                stream = null;
            }

            base.OnDisappearing();
        }
    }
}
