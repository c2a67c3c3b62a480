/*
 * View model listing paired Bluetooth devices whose name contains a fixed fragment. The
 * constructor creates a BluetoothClient and fills Items from its paired devices; CopyPairedDevices
 * repeats that query on demand and selects the first match, and OpenSettings hands off to the
 * platform's IBLTFinder service. Items and SelectedItem raise property-change notifications so
 * bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using InTheHand.Net.Sockets;
using Xamarin.Forms;
using LorvaVik.Models.bluetooth;
using Termostat.Common;


namespace LorvaVik.ViewModels.BlueTooth
{
    public class BluetoothFinderModel: App2.ViewModels.BaseModel
    {
        private ObservableCollection<BluetoothDeviceInfo> _Items;
        private BluetoothDeviceInfo _SelectedItem;
        BluetoothClient client;



        public BluetoothFinderModel()
        {

            try
            {
                client = new BluetoothClient();
            }
            catch (PlatformNotSupportedException)
            {
                // On an unsupported platform the model stays empty: client and Items remain null.
                return;
            }
            Items = new ObservableCollection<BluetoothDeviceInfo>();
            // The collection is empty at this point, so SelectedItem starts as null; the
            // constructor does not select a device after the query below.
            SelectedItem = Items.FirstOrDefault();

            try
            {
                // Any failure in the query, such as a device whose name is null, is logged and
                // leaves Items as the empty collection.
                IEnumerable<InTheHand.Net.Sockets.BluetoothDeviceInfo> pairedDevices = client.PairedDevices.Where(it => it.DeviceName.Contains("BARS02_"));
                Items = BConverter.hToObservableCollection<BluetoothDeviceInfo>(pairedDevices);
            }
            catch (System.Exception cve)
            {
                App.logger.Error(cve.Message);
            }
        }

        public ObservableCollection<BluetoothDeviceInfo> Items
        {
            set
            {
                _Items = value;
                OnPropertyChanged(() => Items);
            }
            get
            {
                return _Items;
            }
        }

        public BluetoothDeviceInfo SelectedItem
        {
            set
            {
                _SelectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
            get
            {
                return _SelectedItem;
            }
        }

   

        ICommand _OpenSettings;
        public ICommand OpenSettings
        {
            get
            {
                // Created on first access and reused afterwards.
                return _OpenSettings ??
                   (_OpenSettings = new Command(OnOpenSettings));
            }
        }

        ICommand _FindDev;
        public ICommand FindDev
        {
            get
            {
                return _FindDev ??
                   (_FindDev = new Command(OnFindDev));
            }
        }

        void OnFindDev(object obj)
        {


        }


        void OnOpenSettings(object item)
        {
            // Resolved through DependencyService, so the platform project supplies the
            // implementation.
            DependencyService.Get<IBLTFinder>().OpenSettings();
        }


        ICommand _CopyPairedDevices;
        public ICommand CopyPairedDevices
        {
            get
            {
                return _CopyPairedDevices ??
                   (_CopyPairedDevices = new Command(OnCopyPairedDevices));
            }
        }

        void OnCopyPairedDevices(object items)
        {

            try
            {
                // Items is replaced just below; clearing first also empties the old collection for
                // anything still bound to it.
                if (Items.Count != 0) Items.Clear();

                var its = client.PairedDevices.Where(it => it.DeviceName.Contains("BARS02_"));
                Items = BConverter.hToObservableCollection<BluetoothDeviceInfo>(its);

                // First matching device, or null when none matched.
                SelectedItem = Items.FirstOrDefault();
                // Count() runs the Where query again, enumerating PairedDevices a second time.
                App.logger.Trace("CopyPairedDevices" + its.Count().ToString());
            }
            catch (System.Exception cve)
            {
                App.logger.Error(cve.Message);
            }

        }


    }
}
