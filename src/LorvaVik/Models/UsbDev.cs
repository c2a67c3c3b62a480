/*
 * Plain settable properties for one USB device. It has no logic or checks, and each field stays 0
 * or null until a caller fills it.
 */
namespace LorvaVik.Models
{
    /// <summary>
    /// A USB device as the USB finder lists it.
    /// </summary>
    public class UsbDev
    {
        public int VendorId { get; set; }
        public string strVendorId { get; set; }
        public string SerialNumber { get; set; }
        public string ProductName { get; set; }
        public int ProductId { get; set; }
        public string ManufacturerName { get; set; }
        public int InterfaceCount { get; set; }
        public int DeviceProtocol { get; set; }
        public string DeviceName { get; set; }
        public int DeviceId { get; set; }
        public string Version { get; set; }
    }
}
