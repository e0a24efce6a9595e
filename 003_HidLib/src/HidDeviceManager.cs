/*
 * Looks up local HID devices by two fixed vendor and product ID pairs, returning the first match
 * for one and every match for the other.
 */
using System.Collections.Generic;
using System.Linq;
using HidSharp;

namespace HidLib
{
    public class HidDeviceManager
    {
        public static HidDevice? GetOldDevice()
        {
            return DeviceList.Local.GetHidDevices(0x1A86, 0xE010).FirstOrDefault();
        }

        public static IEnumerable<HidDevice> GetNewDevice()
        {
            return DeviceList.Local.GetHidDevices(0x1A86, 0xE011);
        }
    }
}
