/*
 * Finds the USB device by vendor and product ID on Windows, checking presence through a WMI query
 * of Plug and Play entities. FindDevice connects the shared ZETAHIDControl and stores the comm,
 * and Reconnect reuses that comm, so FindDevice must succeed first.
 */
using System;
using System.Linq;
using System.Management;
using Z1Connect;
using ZETAHID;

namespace Z1PCConnect
{
    public class Z1DesktopPCUSBDeviceFinder : Z1DeviceFinder
    {

        #region Constants
        public const UInt16 VALVIVO_VENDOR_ID = 0x2954;
        public const UInt16 VALVIVO_Z1CPAP_PRODUCT_ID = 0x0100;
        #endregion

        private ZETAHIDControl hid;
        private Z1DesktopPCUSBComm comm;

        public Z1DesktopPCUSBDeviceFinder()
        {
            hid = new ZETAHIDControl(64);
        }

        public Z1Device FindDevice()
        {
            // Presence is checked before Connect so that an absent device yields null.
            if(!Connected())
            {
                return null;
            }

            hid.Connect(VALVIVO_VENDOR_ID, VALVIVO_Z1CPAP_PRODUCT_ID);
            comm = new Z1DesktopPCUSBComm(hid);
            return new Z1Device(this, comm);
        }

        public bool DeviceValid()
        {
            return Connected();
        }
        public bool Reconnect()
        {
            // Empty busy loop: reruns the full WMI query back to back until the device reappears.
            do
            {

            } while (!Connected());


            hid.Connect(VALVIVO_VENDOR_ID, VALVIVO_Z1CPAP_PRODUCT_ID);
            return comm.Reconnect(hid);
        }

        public bool Connected()
        {
            // x4 gives four lowercase hex digits, so the pattern is "VID_2954&PID_0100"; these
            // digits contain no letters, so the case-sensitive Contains is not affected by case.
            string pattern = "VID_" + VALVIVO_VENDOR_ID.ToString("x4") + "&PID_" + VALVIVO_Z1CPAP_PRODUCT_ID.ToString("x4");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
            foreach (ManagementBaseObject mgtObject in searcher.Get())
            {
                string s = (string)mgtObject.GetPropertyValue("DeviceID");
                // Matches any PnP entity whose DeviceID contains the pattern, so the first hit
                // returns true.
                if (s.Contains(pattern))
                    return true;
            }
            return false;
        }
    }
}
