/*
 * Declares a lookup that lists USB devices and returns an untyped manager object.
 */
using System.Collections.Generic;

namespace LorvaVik.Models
{
    public interface IUSBFinder
    {
        List<UsbDev> GetUSBBARSList();
        object Getmanager();
    }
}
