namespace LorvaVik.Models.bluetooth
{
    /// <summary>
    /// A Bluetooth device by name, address and service ids.
    /// </summary>
    public class BLTDev
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Guids { get; set; }
    }
}
