/*
 * Extension methods that copy fields from Android USB and Bluetooth device objects into the app's
 * own device models. Each method returns the same instance it filled, so a call can be chained
 * onto a new model.
 */
using Android.Bluetooth;
using Android.Hardware.Usb;
using LorvaVik.Models;
using LorvaVik.Models.bluetooth;
using System;

namespace LorvaVik.Common
{
    public static class ClassConvertor
    {
        /// <summary>
        /// Overwrites the fields of value in place, taking each one from val.
        /// </summary>
        public static UsbDev fromUSBdev(this UsbDev value ,UsbDevice val)
        {
            value.VendorId = val.VendorId;
            // The hex form is padded to four upper-case digits, so vendor 1027 becomes "0403".
            value.strVendorId = value.VendorId.ToString("X4");
            value.SerialNumber = val.SerialNumber;
            value.ProductName = val.ProductName;
            value.ProductId = val.ProductId;
            value.ManufacturerName = val.ManufacturerName;
            value.InterfaceCount = val.InterfaceCount;
            value.DeviceProtocol = val.DeviceProtocol;
            value.DeviceName = val.DeviceName;
            value.DeviceId = val.DeviceId;
            value.Version = val.Version;
            // Any exception from this log line is caught and logged as a warning, so the filled
            // model is still returned.
            try
            {
                App.logger.Info(val.VendorId.ToString() + " " + val.ProductId.ToString() + " " + val.ManufacturerName);
            }
            catch (Exception ex)
            {
                App.logger.Warn(ex.Message);
            }
            return value;
        }
        public static BLTDev fromBLTdev(this BLTDev value, BluetoothDevice val)
        {
            value.Name = val.Name;
            value.Address = val.Address;
            // The service UUIDs as text; a device with no cached UUIDs gives an empty string.
            value.Guids = string.Join<Android.OS.ParcelUuid>(",", val.GetUuids() ?? new Android.OS.ParcelUuid[0]);
            return value;
        }
    }
}
